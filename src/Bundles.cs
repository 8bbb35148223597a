/*
 * Static bundle tables keyed by lowercase bundle name, each entry holding a Version and a Weight.
 * Items and AfterItems are separate groups of bundle names, and names starting with "screen." are
 * screen bundles.
 */
using System;
using System.Collections.Generic;

public static class Bundles
{
    /// <summary>
    /// Every entry here is at version 2. The collection initializer adds entries one by one, so a
    /// repeated key throws when the class is first used, making the type unusable.
    /// </summary>
    public static Dictionary<string, BundleInfo> Items = new Dictionary<string, BundleInfo>
    {
        {
            "act1", new BundleInfo()
            {
                Version = 2,
                Weight = 13975332
            }
        },
        {
            "adventures", new BundleInfo()
            {
                Version = 2,
                Weight = 13439883
            }
        },
        {
            "arena_adv", new BundleInfo()
            {
                Version = 2,
                Weight = 22943519
            }
        },
        {
            "battle_arena0", new BundleInfo()
            {
                Version = 2,
                Weight = 3445562
            }
        },
        {
            "battle_arena1", new BundleInfo()
            {
                Version = 2,
                Weight = 4392768
            }
        },
        {
            "battle_arena2", new BundleInfo()
            {
                Version = 2,
                Weight = 2526919
            }
        },
        {
            "battle_arena3", new BundleInfo()
            {
                Version = 2,
                Weight = 4326790
            }
        },
        {
            "battle_arena4", new BundleInfo()
            {
                Version = 2,
                Weight = 4577496
            }
        },
        {
            "battle_pvp", new BundleInfo()
            {
                Version = 2,
                Weight = 2457291
            }
        },
        {
            "building_camp", new BundleInfo()
            {
                Version = 2,
                Weight = 1964005
            }
        },
        {
            "building_inn", new BundleInfo()
            {
                Version = 2,
                Weight = 1970598
            }
        },
        {
            "building_lesa", new BundleInfo()
            {
                Version = 2,
                Weight = 571135
            }
        },
        {
            "building_main", new BundleInfo()
            {
                Version = 2,
                Weight = 2121063
            }
        },
        {
            "building_quarry", new BundleInfo()
            {
                Version = 2,
                Weight = 1756804
            }
        },
        {
            "building_sawmill", new BundleInfo()
            {
                Version = 2,
                Weight = 1851378
            }
        },
        {
            "building_t0", new BundleInfo()
            {
                Version = 2,
                Weight = 521890
            }
        },
        {
            "building_voodoo", new BundleInfo()
            {
                Version = 2,
                Weight = 1961001
            }
        },
        {
            "building_warehouse", new BundleInfo()
            {
                Version = 2,
                Weight = 2083752
            }
        },
        {
            "comics", new BundleInfo()
            {
                Version = 2,
                Weight = 6884282
            }
        },
        {
            "global_tutor", new BundleInfo()
            {
                Version = 2,
                Weight = 13178043
            }
        },
        {
            "island", new BundleInfo()
            {
                Version = 2,
                Weight = 30912392
            }
        },
        {
            "screen._base", new BundleInfo()
            {
                Version = 2,
                Weight = 1273626
            }
        },
        {
            "screen.comics0", new BundleInfo()
            {
                Version = 2,
                Weight = 8503797
            }
        },
        {
            "screen.comics1", new BundleInfo()
            {
                Version = 2,
                Weight = 13431758
            }
        },
        {
            "screen.confirm", new BundleInfo()
            {
                Version = 2,
                Weight = 1029150
            }
        },
        {
            "screen.corner_captain", new BundleInfo()
            {
                Version = 2,
                Weight = 811913
            }
        },
        {
            "screen.energy_panel", new BundleInfo()
            {
                Version = 2,
                Weight = 673741
            }
        },
        {
            "screen.inventory_resize", new BundleInfo()
            {
                Version = 2,
                Weight = 1076531
            }
        },
        {
            "screen.not_enought", new BundleInfo()
            {
                Version = 2,
                Weight = 1084876
            }
        },
        {
            "screen.not_enought_energy", new BundleInfo()
            {
                Version = 2,
                Weight = 1027561
            }
        },
        {
            "screen.popup_info", new BundleInfo()
            {
                Version = 2,
                Weight = 983519
            }
        },
        {
            "screen.spoken_head", new BundleInfo()
            {
                Version = 2,
                Weight = 5975054
            }
        },
        {
            "screen.unit_up_buy", new BundleInfo()
            {
                Version = 2,
                Weight = 1281156
            }
        },
        {
            "screen.waiting", new BundleInfo()
            {
                Version = 2,
                Weight = 472180
            }
        },
        {
            "sounds_units", new BundleInfo()
            {
                Version = 2,
                Weight = 19045568
            }
        },
        {
            "units_british", new BundleInfo()
            {
                Version = 2,
                Weight = 14885205
            }
        },
        {
            "units_pirat_t1", new BundleInfo()
            {
                Version = 2,
                Weight = 27433417
            }
        },
        {
            "units_savage", new BundleInfo()
            {
                Version = 2,
                Weight = 14035381
            }
        }
    };

    /// <summary>
    /// Same layout as Items, also at version 2 throughout; a bundle name is added here rather than
    /// to Items to place it in the second group.
    /// </summary>
    public static Dictionary<string, BundleInfo> AfterItems = new Dictionary<string, BundleInfo>
    {
        {
            "act2", new BundleInfo()
            {
                Version = 2,
                Weight = 21591512
            }
        },
        {
            "building_armory", new BundleInfo()
            {
                Version = 2,
                Weight = 2927195
            }
        },
        {
            "building_smithy", new BundleInfo()
            {
                Version = 2,
                Weight = 2335358
            }
        },
        {
            "global_map0", new BundleInfo()
            {
                Version = 2,
                Weight = 29836612
            }
        },
        {
            "global_map1", new BundleInfo()
            {
                Version = 2,
                Weight = 31406402
            }
        },
        {
            "screen.ability_up", new BundleInfo()
            {
                Version = 2,
                Weight = 1055704
            }
        },
        {
            "screen.achiev", new BundleInfo()
            {
                Version = 2,
                Weight = 2872220
            }
        },
        {
            "screen.achiev_old", new BundleInfo()
            {
                Version = 2,
                Weight = 763303
            }
        },
        {
            "screen.action_notif", new BundleInfo()
            {
                Version = 2,
                Weight = 1042093
            }
        },
        {
            "screen.armory", new BundleInfo()
            {
                Version = 2,
                Weight = 1508581
            }
        },
        {
            "screen.auth_confirm", new BundleInfo()
            {
                Version = 2,
                Weight = 729012
            }
        },
        {
            "screen.bank", new BundleInfo()
            {
                Version = 2,
                Weight = 4743864
            }
        },
        {
            "screen.chat", new BundleInfo()
            {
                Version = 2,
                Weight = 1091274
            }
        },
        {
            "screen.choice_captain", new BundleInfo()
            {
                Version = 2,
                Weight = 2803639
            }
        },
        {
            "screen.comics2", new BundleInfo()
            {
                Version = 2,
                Weight = 14894687
            }
        },
        {
            "screen.craft", new BundleInfo()
            {
                Version = 2,
                Weight = 3544067
            }
        },
        {
            "screen.credits", new BundleInfo()
            {
                Version = 2,
                Weight = 1650143
            }
        },
        {
            "screen.daily_reward", new BundleInfo()
            {
                Version = 2,
                Weight = 7239101
            }
        },
        {
            "screen.friend_list", new BundleInfo()
            {
                Version = 2,
                Weight = 1683190
            }
        },
        {
            "screen.grats_social", new BundleInfo()
            {
                Version = 2,
                Weight = 954138
            }
        },
        {
            "screen.hero_level", new BundleInfo()
            {
                Version = 2,
                Weight = 1315604
            }
        },
        {
            "screen.inventory", new BundleInfo()
            {
                Version = 2,
                Weight = 2455987
            }
        },
        {
            "screen.mail", new BundleInfo()
            {
                Version = 2,
                Weight = 2572722
            }
        },
        {
            "screen.map_ship", new BundleInfo()
            {
                Version = 2,
                Weight = 1559218
            }
        },
        {
            "screen.market", new BundleInfo()
            {
                Version = 2,
                Weight = 2385367
            }
        },
        {
            "screen.opponents_not_found", new BundleInfo()
            {
                Version = 2,
                Weight = 816205
            }
        },
        {
            "screen.opponents_search", new BundleInfo()
            {
                Version = 2,
                Weight = 1167885
            }
        },
        {
            "screen.option", new BundleInfo()
            {
                Version = 2,
                Weight = 1140289
            }
        },
        {
            "screen.rate", new BundleInfo()
            {
                Version = 2,
                Weight = 879119
            }
        },
        {
            "screen.rating", new BundleInfo()
            {
                Version = 2,
                Weight = 999094
            }
        },
        {
            "screen.start_pvp", new BundleInfo()
            {
                Version = 2,
                Weight = 1580755
            }
        },
        {
            "screen.townhall", new BundleInfo()
            {
                Version = 2,
                Weight = 833669
            }
        },
        {
            "screen.unit_info", new BundleInfo()
            {
                Version = 2,
                Weight = 2063945
            }
        },
        {
            "screen.units", new BundleInfo()
            {
                Version = 2,
                Weight = 741088
            }
        },
        {
            "screen.video_reward", new BundleInfo()
            {
                Version = 2,
                Weight = 859021
            }
        },
        {
            "screen.voodoo_units", new BundleInfo()
            {
                Version = 2,
                Weight = 1458385
            }
        },
        {
            "screen.voodoo_up", new BundleInfo()
            {
                Version = 2,
                Weight = 857312
            }
        },
        {
            "units_animal", new BundleInfo()
            {
                Version = 2,
                Weight = 4921858
            }
        },
        {
            "units_none", new BundleInfo()
            {
                Version = 2,
                Weight = 5323687
            }
        },
        {
            "units_pirat_t2", new BundleInfo()
            {
                Version = 2,
                Weight = 27655063
            }
        },
        {
            "units_robot", new BundleInfo()
            {
                Version = 2,
                Weight = 16210327
            }
        }
    };
}
