/*
 * Bundle table used by BundlesLoader to look up versions, keyed by lowercase bundle name.
 */
using System.Collections.Generic;

public static class BundlesWebgl
{
    /// <summary>
    /// Every entry is at version 4. BundlesLoader puts this number in the download path and uses it
    /// as the cache version, so raising one entry's Version makes that bundle load from a new
    /// folder instead of an old cached copy. Lookups use lowercased names, so every key must be
    /// lowercase, or the loader's indexer throws KeyNotFoundException. A repeated key makes the
    /// initializer throw on the class's first use.
    /// </summary>
    public static Dictionary<string, BundleInfo> Items = new Dictionary<string, BundleInfo>
    {
        {
            "act1", new BundleInfo()
            {
                Version = 4,
                Weight = 11572908
            }
        },
        {
            "act2", new BundleInfo()
            {
                Version = 4,
                Weight = 13132552
            }
        },
        {
            "act3", new BundleInfo()
            {
                Version = 4,
                Weight = 7225572
            }
        },
        {
            "adventures", new BundleInfo()
            {
                Version = 4,
                Weight = 9778415
            }
        },
        {
            "arena_adv", new BundleInfo()
            {
                Version = 4,
                Weight = 11004038
            }
        },
        {
            "building_armory", new BundleInfo()
            {
                Version = 4,
                Weight = 2431105
            }
        },
        {
            "building_camp", new BundleInfo()
            {
                Version = 4,
                Weight = 2156803
            }
        },
        {
            "building_inn", new BundleInfo()
            {
                Version = 4,
                Weight = 2182348
            }
        },
        {
            "building_main", new BundleInfo()
            {
                Version = 4,
                Weight = 2386226
            }
        },
        {
            "building_port", new BundleInfo()
            {
                Version = 4,
                Weight = 2058772
            }
        },
        {
            "building_quarry", new BundleInfo()
            {
                Version = 4,
                Weight = 2125146
            }
        },
        {
            "building_sawmill", new BundleInfo()
            {
                Version = 4,
                Weight = 2255618
            }
        },
        {
            "building_smithy", new BundleInfo()
            {
                Version = 4,
                Weight = 2722548
            }
        },
        {
            "building_voodoo", new BundleInfo()
            {
                Version = 4,
                Weight = 2667056
            }
        },
        {
            "building_warehouse", new BundleInfo()
            {
                Version = 4,
                Weight = 2620817
            }
        },
        {
            "comics", new BundleInfo()
            {
                Version = 4,
                Weight = 6623926
            }
        },
        {
            "global_map0", new BundleInfo()
            {
                Version = 4,
                Weight = 26187836
            }
        },
        {
            "global_map1", new BundleInfo()
            {
                Version = 4,
                Weight = 29747311
            }
        },
        {
            "global_map2", new BundleInfo()
            {
                Version = 4,
                Weight = 21965423
            }
        },
        {
            "global_tutor", new BundleInfo()
            {
                Version = 4,
                Weight = 8800088
            }
        },
        {
            "island", new BundleInfo()
            {
                Version = 4,
                Weight = 26607433
            }
        },
        {
            "screen.comics0", new BundleInfo()
            {
                Version = 4,
                Weight = 7972788
            }
        },
        {
            "screen.comics1", new BundleInfo()
            {
                Version = 4,
                Weight = 12664545
            }
        },
        {
            "screen.comics2", new BundleInfo()
            {
                Version = 4,
                Weight = 13854745
            }
        },
        {
            "unit_agent", new BundleInfo()
            {
                Version = 4,
                Weight = 1512277
            }
        },
        {
            "unit_anmgorilla", new BundleInfo()
            {
                Version = 4,
                Weight = 986866
            }
        },
        {
            "unit_anmhyena", new BundleInfo()
            {
                Version = 4,
                Weight = 1053757
            }
        },
        {
            "unit_anmpumba", new BundleInfo()
            {
                Version = 4,
                Weight = 2495866
            }
        },
        {
            "unit_anmspider", new BundleInfo()
            {
                Version = 4,
                Weight = 1093836
            }
        },
        {
            "unit_anmtiger", new BundleInfo()
            {
                Version = 4,
                Weight = 978529
            }
        },
        {
            "unit_assasin", new BundleInfo()
            {
                Version = 4,
                Weight = 1301607
            }
        },
        {
            "unit_assasin_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1264864
            }
        },
        {
            "unit_assassin_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1298815
            }
        },
        {
            "unit_bandit", new BundleInfo()
            {
                Version = 4,
                Weight = 1703428
            }
        },
        {
            "unit_bandit_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1616067
            }
        },
        {
            "unit_bandit_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1795374
            }
        },
        {
            "unit_bar_king", new BundleInfo()
            {
                Version = 4,
                Weight = 2646199
            }
        },
        {
            "unit_bar_king_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 2678105
            }
        },
        {
            "unit_bar_king_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 2819882
            }
        },
        {
            "unit_barrel_of_rum", new BundleInfo()
            {
                Version = 4,
                Weight = 684593
            }
        },
        {
            "unit_barrel_poisson", new BundleInfo()
            {
                Version = 4,
                Weight = 1469081
            }
        },
        {
            "unit_boatswain", new BundleInfo()
            {
                Version = 4,
                Weight = 1402533
            }
        },
        {
            "unit_boec", new BundleInfo()
            {
                Version = 4,
                Weight = 2618089
            }
        },
        {
            "unit_boec_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 2895583
            }
        },
        {
            "unit_boec_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 2231961
            }
        },
        {
            "unit_bosoctopus", new BundleInfo()
            {
                Version = 4,
                Weight = 770030
            }
        },
        {
            "unit_bosocttentacle", new BundleInfo()
            {
                Version = 4,
                Weight = 1271914
            }
        },
        {
            "unit_britishcap", new BundleInfo()
            {
                Version = 4,
                Weight = 1820634
            }
        },
        {
            "unit_britishcap_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1648258
            }
        },
        {
            "unit_britishcap_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1644951
            }
        },
        {
            "unit_egpanubis", new BundleInfo()
            {
                Version = 4,
                Weight = 1694317
            }
        },
        {
            "unit_egpdancer", new BundleInfo()
            {
                Version = 4,
                Weight = 2567889
            }
        },
        {
            "unit_egpmummy", new BundleInfo()
            {
                Version = 4,
                Weight = 3160120
            }
        },
        {
            "unit_egppriestess", new BundleInfo()
            {
                Version = 4,
                Weight = 3016924
            }
        },
        {
            "unit_egpscar", new BundleInfo()
            {
                Version = 4,
                Weight = 4440326
            }
        },
        {
            "unit_egpsphinx", new BundleInfo()
            {
                Version = 4,
                Weight = 2060622
            }
        },
        {
            "unit_egpwarrior", new BundleInfo()
            {
                Version = 4,
                Weight = 1132671
            }
        },
        {
            "unit_flibustier", new BundleInfo()
            {
                Version = 4,
                Weight = 1652039
            }
        },
        {
            "unit_flibustier_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1360401
            }
        },
        {
            "unit_flibustier_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1326504
            }
        },
        {
            "unit_grdshark_t1", new BundleInfo()
            {
                Version = 4,
                Weight = 1766244
            }
        },
        {
            "unit_grdturtle_t1", new BundleInfo()
            {
                Version = 4,
                Weight = 1569126
            }
        },
        {
            "unit_gunslinger", new BundleInfo()
            {
                Version = 4,
                Weight = 1327826
            }
        },
        {
            "unit_lychnica", new BundleInfo()
            {
                Version = 4,
                Weight = 1602738
            }
        },
        {
            "unit_lychnica_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1725719
            }
        },
        {
            "unit_lychnica_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1934104
            }
        },
        {
            "unit_mag", new BundleInfo()
            {
                Version = 4,
                Weight = 3927400
            }
        },
        {
            "unit_mag_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 3972904
            }
        },
        {
            "unit_mag_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 4263824
            }
        },
        {
            "unit_petbird", new BundleInfo()
            {
                Version = 4,
                Weight = 1531143
            }
        },
        {
            "unit_petcat", new BundleInfo()
            {
                Version = 4,
                Weight = 1093745
            }
        },
        {
            "unit_petdog", new BundleInfo()
            {
                Version = 4,
                Weight = 826237
            }
        },
        {
            "unit_pirate", new BundleInfo()
            {
                Version = 4,
                Weight = 877049
            }
        },
        {
            "unit_pirate_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1145450
            }
        },
        {
            "unit_pirate_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1254241
            }
        },
        {
            "unit_pircook_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1962631
            }
        },
        {
            "unit_pircook_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 2095698
            }
        },
        {
            "unit_pircrossbow_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1526216
            }
        },
        {
            "unit_pircrossbow_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1759521
            }
        },
        {
            "unit_pirfitter_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1970266
            }
        },
        {
            "unit_pirfitter_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 2208828
            }
        },
        {
            "unit_rifleman", new BundleInfo()
            {
                Version = 4,
                Weight = 1748952
            }
        },
        {
            "unit_rifleman_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1651240
            }
        },
        {
            "unit_rifleman_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1704936
            }
        },
        {
            "unit_robblade", new BundleInfo()
            {
                Version = 4,
                Weight = 1166713
            }
        },
        {
            "unit_robboss", new BundleInfo()
            {
                Version = 4,
                Weight = 2790998
            }
        },
        {
            "unit_robcrab", new BundleInfo()
            {
                Version = 4,
                Weight = 1531944
            }
        },
        {
            "unit_robgrivus", new BundleInfo()
            {
                Version = 4,
                Weight = 1834949
            }
        },
        {
            "unit_robknight", new BundleInfo()
            {
                Version = 4,
                Weight = 5814049
            }
        },
        {
            "unit_roborc", new BundleInfo()
            {
                Version = 4,
                Weight = 1627322
            }
        },
        {
            "unit_robscorp", new BundleInfo()
            {
                Version = 4,
                Weight = 1472115
            }
        },
        {
            "unit_robtank", new BundleInfo()
            {
                Version = 4,
                Weight = 1906113
            }
        },
        {
            "unit_robwolf", new BundleInfo()
            {
                Version = 4,
                Weight = 1545858
            }
        },
        {
            "unit_soldier", new BundleInfo()
            {
                Version = 4,
                Weight = 973815
            }
        },
        {
            "unit_squad", new BundleInfo()
            {
                Version = 4,
                Weight = 4066157
            }
        },
        {
            "unit_supspider", new BundleInfo()
            {
                Version = 4,
                Weight = 415709
            }
        },
        {
            "unit_supzombie", new BundleInfo()
            {
                Version = 4,
                Weight = 2394812
            }
        },
        {
            "unit_tuzgirlhealer", new BundleInfo()
            {
                Version = 4,
                Weight = 5004236
            }
        },
        {
            "unit_tuzgirlshooter", new BundleInfo()
            {
                Version = 4,
                Weight = 1508428
            }
        },
        {
            "unit_tuzleader", new BundleInfo()
            {
                Version = 4,
                Weight = 1187939
            }
        },
        {
            "unit_tuzshaman", new BundleInfo()
            {
                Version = 4,
                Weight = 4039568
            }
        },
        {
            "unit_tuztank", new BundleInfo()
            {
                Version = 4,
                Weight = 1628569
            }
        },
        {
            "unit_tuzwolf", new BundleInfo()
            {
                Version = 4,
                Weight = 1220555
            }
        },
        {
            "unit_varvar", new BundleInfo()
            {
                Version = 4,
                Weight = 1476910
            }
        },
        {
            "unit_varvar_t2", new BundleInfo()
            {
                Version = 4,
                Weight = 1446512
            }
        },
        {
            "unit_varvar_t3", new BundleInfo()
            {
                Version = 4,
                Weight = 1651709
            }
        },
        {
            "unit_voodoo_totem", new BundleInfo()
            {
                Version = 4,
                Weight = 727417
            }
        }
    };
    /// <summary>
    /// Empty here, unlike Bundles.AfterItems.
    /// </summary>
    public static Dictionary<string, BundleInfo> AfterItems = new Dictionary<string, BundleInfo>();
}
