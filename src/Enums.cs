using System;
using StaticData;

/// <summary>
/// Team.
/// </summary>
public enum Team
{
	/// <summary>
	/// The player.
	/// </summary>
	PLayer = 0,
	/// <summary>
	/// The enemy.
	/// </summary>
	Enemy,
	/// <summary>
	/// The neutral.
	/// </summary>
    Neutral
}

/// <summary>
/// Unit state.
/// </summary>
public enum UnitState
{
	/// <summary>
	/// The idle.
	/// </summary>
	Idle 		= 0,
	/// <summary>
	/// The move.
	/// </summary>
	Move 		= 1,
	/// <summary>
	/// The attack.
	/// </summary>
	Attack 		= 2,
	/// <summary>
	/// The win.
	/// </summary>
	Win 		= 3,
	/// <summary>
	/// The jump.
	/// </summary>
	Jump 		= 4,
	/// <summary>
	/// The user move.
	/// </summary>
	UserMove 	= 5,
	/// <summary>
	/// The follow.
	/// </summary>
	Follow 		= 6,
	/// <summary>
	/// The fear.
	/// </summary>
	Fear 		= 7,

	/// <summary>
	/// Values are explicit, so inserting a member elsewhere cannot shift Dead away from 8.
	/// </summary>
	Dead 		= 8
}

/// <summary>
/// Bundle pack.
/// </summary>
internal enum BundlePack
{
	/// <summary>
	/// The none.
	/// </summary>
	None,
	/// <summary>
	/// The armory.
	/// </summary>
	Armory,
	/// <summary>
	/// The smithy.
	/// </summary>
	Smithy,
	/// <summary>
	/// The act2.
	/// </summary>
	Act2,
	/// <summary>
	/// The encounters.
	/// </summary>
	Encounters,
	/// <summary>
	/// The PvP.
	/// </summary>
	PvP
}

/// <summary>
/// Fading in-out status.
/// </summary>
public enum FadeInOutStatus
{
	/// <summary>
	/// The in.
	/// </summary>
	In,
	/// <summary>
	/// The out.
	/// </summary>
	Out,
	/// <summary>
	/// The in-out.
	/// </summary>
	InOut,
	/// <summary>
	/// The in_ out after collision.
	/// </summary>
	In_OutAfterCollision,
	/// <summary>
	/// The in after collision.
	/// </summary>
	InAfterCollision,
	/// <summary>
	/// The out after collision.
	/// </summary>
	OutAfterCollision,
	/// <summary>
	/// The in-out after collision.
	/// </summary>
	InOutAfterCollision
}

/// <summary>
/// User sync.
/// </summary>
internal enum UserSync
{
	/// <summary>
	/// The inventory.
	/// </summary>
	Inventory,
	/// <summary>
	/// The mail.
	/// </summary>
	Mail,
	/// <summary>
	/// The boss.
	/// </summary>
	Boss,
	/// <summary>
	/// The ships.
	/// </summary>
	Ships,
	/// <summary>
	/// The adventures.
	/// </summary>
	Adventures,
	/// <summary>
	/// The res.
	/// </summary>
	Res,
	/// <summary>
	/// The progress.
	/// </summary>
	Progress,
	/// <summary>
	/// The stats.
	/// </summary>
	Stats,
	/// <summary>
	/// The hero abils.
	/// </summary>
	HeroAbils,
	/// <summary>
	/// The objectives.
	/// </summary>
	Objectives,
	/// <summary>
	/// The potions.
	/// </summary>
	Potions,
	/// <summary>
	/// The garbage.
	/// </summary>
	Garbage,
	/// <summary>
	/// The shark.
	/// </summary>
	Shark,
	/// <summary>
	/// The prefs.
	/// </summary>
	Prefs,
	/// <summary>
	/// The sharing.
	/// </summary>
	Sharing,
	/// <summary>
	/// The craft.
	/// </summary>
	Craft,
	/// <summary>
	/// The pet skins.
	/// </summary>
	PetSkins,
	/// <summary>
	/// The tasks.
	/// </summary>
	Tasks,
	/// <summary>
	/// The encounters.
	/// </summary>
	Encounters,
	/// <summary>
	/// The actions.
	/// </summary>
	Actions,
	/// <summary>
	/// The achievs.
	/// </summary>
	Achievs,
	/// <summary>
	/// The support.
	/// </summary>
	Support,
	/// <summary>
	/// The buildings.
	/// </summary>
	Buildings,
	/// <summary>
	/// The units.
	/// </summary>
	Units,
	/// <summary>
	/// The friends.
	/// </summary>
	Friends,
	/// <summary>
	/// The time.
	/// </summary>
	Time,
	/// <summary>
	/// The chest.
	/// </summary>
	Chest
}

/// <summary>
/// Tutor phase.
/// </summary>
internal enum TutorPhase
{
	/// <summary>
	/// The none.
	/// </summary>
	None 		= -1,
	/// <summary>
	/// Start is 0 and each later phase counts up by one, so Complete is 10 and None (-1) sits below
	/// every real phase.
	/// </summary>
	Start		= 0,
	FirstBattle,
	FirstIsland,
	Hero,
	Barking,
	Lychnica,
	Boec,
	ResIsland,
	SecondAdv,
	ThirdAdv,
	/// <summary>
	/// Inserting a phase before Complete shifts its value and every phase after the insertion
	/// point.
	/// </summary>
	Complete
}

/// <summary>
/// Battle action contract: cooldown getters plus telegraph, range, bullet and targeting data.
/// </summary>
public interface IBattleAction
{
	float GetNormalizedCooldown();
	float GetCooldown();
    
	TelegraphType TelegraphType { get; }
	string TelegraphPrefab { get; }
	float TelegraphAngle { get; }
	float TelegraphSize { get; }
	float AoeRange { get; }
	float RangeMin { get; }
	float RangeMax { get; }
	string Icon { get; }
	int Count { get; }
	int ID { get; }
	BulletType BulletType { get; }
	TargetType TargetType { get; }
	float OwnerRadius { get; }
}

/// <summary>
/// Garbage and Shark share names with UserSync members but have different ordinals here (0 and 1
/// against 11 and 12).
/// </summary>
internal enum EnvType
{
	Garbage,
	Shark,
	Island,
	Area
}

/// <summary>
/// Dop tutors.
/// </summary>
internal enum DopTutors
{
	/// <summary>
	/// The equip.
	/// </summary>
	Equip,
	/// <summary>
	/// The support.
	/// </summary>
	Support,
	/// <summary>
	/// The ship.
	/// </summary>
	Ship,
	/// <summary>
	/// The experience potions.
	/// </summary>
	ExpPotions,
	/// <summary>
	/// The cadaver.
	/// </summary>
	Cadaver,
	/// <summary>
	/// The reqruit.
	/// </summary>
	Reqruit,
	/// <summary>
	/// The heroup.
	/// </summary>
	Heroup,
	/// <summary>
	/// The inventory.
	/// </summary>
	Inventory,
	/// <summary>
	/// The defeat.
	/// </summary>
	Defeat,
	/// <summary>
	/// The craft.
	/// </summary>
	Craft,
	/// <summary>
	/// The first victory.
	/// </summary>
	FirstWin,
	/// <summary>
	/// The encounters.
	/// </summary>
	Encounters,
	/// <summary>
	/// The gifts from god.
	/// </summary>
	GiftsGod,
	/// <summary>
	/// The daily quests.
	/// </summary>
	DailyQuests,
	/// <summary>
	/// The recruit pirate.
	/// </summary>
	RecruitPirate,
	/// <summary>
	/// The description.
	/// </summary>
	Description,
	/// <summary>
	/// The apply support.
	/// </summary>
	ApplySupport,
	/// <summary>
	/// The craft build.
	/// </summary>
	CraftBuild,
	/// <summary>
	/// The unitup tier.
	/// </summary>
	UnitUpTier,
	/// <summary>
	/// The achievs.
	/// </summary>
	Achievs,
	/// <summary>
	/// The market.
	/// </summary>
	Market,
	/// <summary>
	/// The voo doo house.
	/// </summary>
	VooDooHouse,
	/// <summary>
	/// The res overflow.
	/// </summary>
	ResOverflow,
	/// <summary>
	/// The warehouse.
	/// </summary>
	Warehouse,
	/// <summary>
	/// The big boss.
	/// </summary>
	BigBoss,
	/// <summary>
	/// The pet.
	/// </summary>
	Pet,
	/// <summary>
	/// The build inn.
	/// </summary>
	BuildInn,
	/// <summary>
	/// The buy unit.
	/// </summary>
	BuyUnit,
	/// <summary>
	/// The switch cap.
	/// </summary>
	SwitchCap,
	/// <summary>
	/// The crew unit.
	/// </summary>
	CrewUnit,
	/// <summary>
	/// The encounters fin.
	/// </summary>
	EncountersFin,
	/// <summary>
	/// The none.
	/// </summary>
	None = 1000
}

/// <summary>
/// Global notification mode.
/// </summary>
internal enum GlobalNotifMode
{
	/// <summary>
	/// The inventory.
	/// </summary>
	Inventory,
	/// <summary>
	/// The upgrade.
	/// </summary>
	Upgrade,
	/// <summary>
	/// The wood.
	/// </summary>
	Wood,
	/// <summary>
	/// The stone.
	/// </summary>
	Stone,
	/// <summary>
	/// The craft.
	/// </summary>
	Craft,
	/// <summary>
	/// The crew.
	/// </summary>
	Crew,
	/// <summary>
	/// The warehouse.
	/// </summary>
	Warehouse,
	/// <summary>
	/// The count.
	/// </summary>
	Count
}

/// <summary>
/// None is 0, the value an unassigned DarkMode field holds.
/// </summary>
internal enum DarkMode
{
	None,
	FullScreen,
	TopAndBottom,
	Bottom,
	Top,
	Transparent
}

/// <summary>
/// Values start at 1, so a default-initialized field (0) matches no member.
/// </summary>
internal enum LocalNotifType
{
	/// <summary>
	/// The gather.
	/// </summary>
	Gather = 1,
	/// <summary>
	/// The upgrade.
	/// </summary>
	Upgrade = 2,
	/// <summary>
	/// Pinned at 3; Upgrade3, Upgrade4, Energy, Day3 and Other follow as 4 through 8.
	/// </summary>
	Upgrade2 = 3,
	Upgrade3,
	Upgrade4,
	/// <summary>
	/// The energy.
	/// </summary>
	Energy,
	Day3,
	/// <summary>
	/// The other.
	/// </summary>
	Other,
}

/// <summary>
/// None is 0, the default for an unassigned ArrowSide.
/// </summary>
internal enum ArrowSide
{
	/// <summary>
	/// The none.
	/// </summary>
	None,	
	/// <summary>
	/// The top.
	/// </summary>
	Top,
	/// <summary>
	/// The right.
	/// </summary>
	Right,
	/// <summary>
	/// The left top.
	/// </summary>
	LeftTop,
	/// <summary>
	/// The right top.
	/// </summary>
	RightTop,
	/// <summary>
	/// The bottom.
	/// </summary>
	Bottom

}

internal enum HeadPos
{
	LeftBottom,
	RightBottom,
	Auto
}

/// <summary>
/// Last trails the real icons: Simple to Readed are 0 to 4, so Last equals their count, 5.
/// </summary>
internal enum MailIcon
{
	Simple,
	Gift,
	Energy,
	Invite,
	Readed,
	Last
}

/// <summary>
/// Last is 4, the number of real tabs before it.
/// </summary>
internal enum MailTabs
{
	User,
	Clans,
	Action,
	System,
	Last
}

internal enum PopupPosition
{
	Design,
	Vertical,
	Horisontal,
	/// <summary>
	/// Both is 3, numerically equal to Vertical | Horisontal, though the enum carries no Flags
	/// attribute.
	/// </summary>
	Both
}

internal enum NotifButtonType
{
	Mail,
	Friends,
	Objectives,
	Achievs
}

internal enum FriendCommand
{
	Confirm,
	Ignore,
	Remove,
	Unignore,
	Unremove,
	Invite,
	Gift
}

/// <summary>
/// Last is 4, the number of real tabs before it.
/// </summary>
internal enum FriendTab
{
	Friends,
	Clan,
	Ignored,
	Add,
	Last
}

/// <summary>
/// Last is 4, the count of the members before it.
/// </summary>
internal enum PaintMode
{
	None,
	Noman,
	Player,
	Enemy,
	Last
}

/// <summary>
/// None is 0, the default for an unassigned ClickSound.
/// </summary>
public enum ClickSound{
	None,
	Simple,
	Buy,
	Fight,
	TaskReward
}

/// <summary>
/// None is 0, so an unset field selects no axis combination.
/// </summary>
public enum RandomMoveCoordinates
{
	None,
	XY,
	XZ,
	YZ,
	XYZ
}

public enum SocialNet
{
	VK,
	OK,
	FB
}
