/// <summary>
/// Declares, in the global namespace, shared enums for HO_Type modes, icons, sound cues, dialogs,
/// goals, events and AppMetrica request results, plus the interface an item needs to sit in a heap.
/// Only the tracking-status enum sets a value explicitly, so every other member takes its position
/// counted from zero, and an unset field holds the first member. Inserting, removing or reordering
/// members shifts the number of every later member, so any code that saves, serializes or compares
/// these as integers depends on the current order. Appending new members at the end leaves existing
/// numbers unchanged.
/// </summary>
public enum HO_Type
{
	/// <summary>
	/// Implicit values run from CLASSIC = 0 to MIX = 5, so NONE is 4 rather than the default, and a
	/// zero-initialized HO_Type field reads as CLASSIC.
	/// </summary>
	CLASSIC,
	SILHOUETTE,
	SCRABBLE,
	PAIRS,
	/// <summary>
	/// NONE and MIX come after the four concrete modes, so a mode inserted before them would
	/// renumber both.
	/// </summary>
	NONE,
	MIX
}

/// <summary>
/// Icons are numbered by position from SPECIAL_OFFER = 0 to MORE_GAMES = 5, so an unassigned
/// IconName field means SPECIAL_OFFER.
/// </summary>
public enum IconName
{
	SPECIAL_OFFER,
	DAILY_OFFER,
	FLAWLESS,
	RATE_US,
	FREE_REFILL,
	MORE_GAMES
}


/// <summary>
/// Edges are numbered LEFT = 0 to TOP = 3, so an unset side reads as LEFT.
/// </summary>
public enum IconSide
{
	LEFT,
	RIGHT,
	BOTTOM,
	TOP
}

/// <summary>
/// Cue numbers follow declaration order, not the ordinal in a name: fxFirst is 0, fxForth is 1 and
/// fxSecond is 2.
/// </summary>
public enum SoundItem
{
	fxFirst,
	fxForth,
	fxSecond,
	fxThird,
	Interface_achievment2,
	Interface_achievment3,
	Interface_achievment4,
	ambience_office_01,
	door_open,
	chainMovement,
	mg_figures_select_deselect,
	move_folder,
	move_lamp_cover,
	mg_circle_click,
	/// <summary>
	/// song_005 sits at position 14, while song_001 to song_004 come much later, from 389, so the
	/// numeric order of song cues does not follow their suffixes.
	/// </summary>
	song_005,
	mg_place_figure,
	mg_figures_swap,
	place_missing_figurine,
	mg_figures_complete_glow,
	mg_figures_open_compartment,
	lamp_switch,
	insert_light_bulb,
	lamp_light_on,
	lamp_move,
	clock_compartment_open,
	clock_correct,
	clock_correct_glow,
	move_notebook,
	place_clock_handle,
	insert_lever,
	mg_lever_correct_glow,
	mg_lever_wrong_glow,
	mg_pull_lever,
	drink_tea,
	pour_tea,
	table_mg_correct_glow,
	table_mg_open_box,
	door_display_plate_drop_off,
	door_display_mg_glow,
	door_display_mg_place_item,
	door_display_mg_rotate,
	laptop_open,
	laptop_type,
	door_tap_button,
	door_tap_correct_glow,
	door_tap_wrong_glow,
	duct_tape,
	move_paper_piece,
	mg_clock_rotate_loop,
	scissor_cut,
	foliage_cut,
	ceiling_mechanism,
	lever_pull,
	insert_lever_second,
	synth_button,
	lock_mg_finished_beeps,
	lock_mg_unlock_mechanism,
	mg_rotate_move_part,
	rotate_zz_sound,
	mg_rotate_unlock,
	open_small_box,
	drawer_open_short,
	flower_pot_slide,
	door_key_turning,
	door_key_unlock,
	insert_door_key,
	pull_out_of_pocket,
	place_wooden_piece,
	place_crystal,
	keypad_unlock,
	move_pillow,
	tweezers_snap,
	uze_tweezers,
	connect_remote_part,
	remote_button_press,
	sci_fi_remote,
	television_turned_on,
	books_move,
	box_latch,
	jacket_move,
	remote_open_close,
	place_battery,
	mg_pairs_correct,
	select_chair_button_click,
	insert_neon,
	cutting_card_box,
	card_box_open,
	open_gear_box,
	hammer_wall_impact_1,
	hammer_wall_impact_2,
	keypad_click,
	insert_plug_circuit_breaker,
	place_fuse,
	remove_fuse,
	monitors_turned_on,
	pulse,
	gear_rotate,
	mg_gear_rotate,
	ButtonArrow,
	ButtonLocked,
	ButtonNegative,
	ButtonPositive,
	ButtonRegular,
	glass_light_glow_correct,
	glass_light_glow_wrong,
	move_glass_reflect,
	projector_tile_slide,
	radio_button_click,
	scrape,
	screwdriver,
	box_drop_table,
	cd_case_open,
	cd_tray_close,
	cd_tray_open,
	cyber_box_open,
	grabber,
	knife_cut,
	merge_press,
	mg_powerup_01,
	mg_powerup_02,
	mg_powerup_03,
	mg_powerup_04,
	mg_powerup_05,
	mg_powerup_06,
	mg_swap_item,
	padlock_unlock,
	place_cd_inset,
	place_padlock_item,
	plier_squeeze,
	remove_fire_pin,
	rotate_circle_press,
	rotate_self_press,
	scan_complete,
	sokoban_move_box,
	sokoban_reset,
	submerge,
	swap_mg_finished_glow,
	table_move_slide,
	toolbox_open,
	use_fire_extinguisher,
	glass_slide,
	light_appear,
	move_mirror,
	photo_frame,
	picture_frame_fall,
	wall_switch,
	magnetic,
	move_floor_wood,
	mg_insert_coin,
	key_movement,
	magnetic_field,
	screw_turn,
	switch_04,
	insert_key_item,
	key_click,
	move_aluminium_can,
	move_pizza_box,
	move_styrofoam_cup,
	open_small_cardboard_box,
	open_van_door,
	insert_car_key,
	turn_car_key,
	ambience_office_02,
	curtain_open,
	take_out_whistle,
	move_wicker_basket,
	open_cabinet,
	paper_movement,
	move_cloth,
	uv_light,
	place_weight,
	beep_01,
	beep_finish,
	place_ball,
	place_small_weight,
	zipper,
	ambience_office_03_fireplace,
	glass_cupboard_open,
	pour_water,
	water_douse_fire,
	rag_cleaning,
	wood_move,
	book_latch,
	book_open,
	book_page_turn,
	move_paper_bag,
	mag_glass_connect,
	break_vase,
	turn_on_light,
	knife_chop,
	place_fruit,
	place_glass_bottle,
	place_plastic_bottle,
	squeze_lemon,
	unlock_padlock,
	window_slide_open,
	place_cd,
	bottlecap_open,
	pour_sand,
	scoop_sand,
	metal_cover_close,
	metal_cover_open,
	clock_spin,
	lever_change_value,
	parrot_01,
	parrot_02,
	small_wood_piece,
	wing_flaps,
	bolt_cutter,
	bolt_cutter_snap,
	clock_spin_longer,
	keyboard_remove,
	place_paper_piece,
	turn_chair,
	open_briefcase,
	shimmer_glow,
	digital_unlock,
	marker_remove_cap,
	marker_write,
	move_car_tire,
	spray_bottle,
	ruler_extend,
	wrench_fall,
	door_knob,
	boxing_bag,
	boxing_machine_impact,
	pinball_play,
	pinball_start,
	throw_dart,
	balls_come_out,
	candy_machine,
	paint_ball,
	chime_01,
	chime_02,
	chime_03,
	chime_04,
	chime_05,
	chime_06,
	printer,
	stamp,
	magnet_pull_button,
	pour_fish_food,
	armchair,
	tying_shoes,
	safe_rotate,
	insert_rods,
	wooden_slider_value,
	plastic_bucket_fall,
	shovel_dirt,
	brush_clean,
	screwdriver_ratchet,
	small_scissors,
	safe_unlock,
	insert_key_card,
	insert_small_wood_piece,
	leather_belt,
	place_weight_bell,
	swish,
	tazer_electricity,
	box_handle_rotate,
	place_tangram,
	babushka_1,
	babushka_2,
	insert_light_bulb_short,
	mg_change_position,
	DialogClose,
	DialogOpen,
	box_with_stuff_fall,
	cash_register_button,
	coffee_steam,
	hair_dryer,
	insert_usb,
	marble_hit,
	mg_place_object,
	old_computer_turned_on,
	place_valve,
	toy_gun,
	valve_rotate,
	cash_register_handle,
	cash_register_open,
	button_connected_beep,
	foliage_grow,
	water_dispenser_pour_glass,
	water_dispenser_pour_no_glass,
	water_dispenser_switch,
	place_glass_cup,
	place_water_canister,
	move_vase_short,
	hammer_connect,
	move_glass_shard,
	duct_tape_long,
	mg_paper_connect,
	door_beep,
	clean_cloth_wipe,
	phone_beep,
	crowbar_wood_01,
	crowbar_wood_02,
	open_beer,
	pour_beer,
	key_movement_loop,
	insert_lighter_fluid,
	lighter_fluid,
	burner_click,
	burner_melt,
	dousing_hot_key,
	use_tongs,
	burner_fall,
	connect_hose,
	hand_dryer,
	hose_water,
	balloon_pop,
	sink_drain_item,
	sink_drain_water,
	open_backpack,
	move_wire,
	insert_wire,
	glass_break_cabinet,
	chalkboard_erase,
	small_key_insert,
	small_key_turn,
	place_oven_button,
	open_oven,
	pipe_place,
	pipe_select,
	place_ladder,
	book_rattle,
	ZoomZoneClose,
	ZoomZoneOpen,
	box_slide_open,
	key_circle_mechanism,
	key_break,
	use_chain,
	CollectSound,
	pencil_write,
	office_chair_operate,
	key_mechanism_turning,
	unlock_key_mechanism,
	scaning,
	metronome_01,
	metronome_02,
	music_box_handle_rotate,
	chain_break_off,
	chain_pull,
	move_small_stone,
	computer_beeps,
	coffee_cup,
	saw,
	bottle_cork_pop,
	cork_hit_impact,
	shake_bottle,
	refrigerator_open,
	padlock_break,
	cymbal_1,
	cymbal_2,
	cymbal_3,
	drum_stick,
	kick_drum,
	rip_tear,
	piano_scale_A,
	piano_scale_Ab,
	piano_scale_B,
	piano_scale_Bb,
	piano_scale_C,
	piano_scale_D,
	piano_scale_Db,
	piano_scale_E,
	piano_scale_Eb,
	piano_scale_F,
	piano_scale_G,
	piano_scale_Gb,
	trumpet_1,
	trumpet_2,
	trumpet_3,
	trumpet_4,
	pour_acid,
	acid_cork_pull_pop,
	aerosol_spray,
	tree_grow,
	laptop_loading,
	open_microwave,
	machine_run,
	blender,
	lighter,
	ignite_burner,
	acid_drip,
	open_burger_box,
	glinerica,
	lock_picking,
	small_lever_operate,
	song_001,
	song_002,
	song_003,
	song_004,
	plant_pot_move,
	closet_door_close,
	tea_pot_place,
	close_cabinet_shelf_door,
	cloth_curtain_move,
	folders_move,
	move_carpet,
	pencils_move,
	phone_hang_up,
	flower_pot,
	chair_pull_back_up,
	place_shovel,
	trash_bin,
	file_drawer_close,
	move_keyboard,
	move_hat,
	place_flower,
	place_figurine,
	wardrobe_hanger,
	washing_machine_close,
	glass_jars,
	musicclip_bg_cq_gameplay_01,
	umbrella,
	fireplace_gate,
	place_vinyl_record,
	wooden_gate_close,
	leaf_blower,
	foliage_bush_pop,
	door_close,
	broom_sweeps,
	wooden_bench,
	ambience_countryside,
	truck_driving_loop,
	wooden_crate,
	move_trophy,
	box_close,
	move_jewelry,
	clothing_iron,
	metal_drain_close,
	cloth_pin,
	jar_lid_place,
	place_nail_polish,
	chair_place,
	garbage_bag,
	latex_gloves,
	place_soap,
	day_complete_gift,
	dialogue_popup,
	hint_invoke,
	item_collect,
	level_win_congrats,
	level_win_swipe,
	play_button_energy,
	skip_invoke,
	task_start_button,
	brush_appear_whoosh,
	bench_repair,
	air_spray_on,
	big_duster_appear,
	big_duster_cleaning,
	on,
	small_duster_cleaning,
	spray_on,
	white_roler_on,
	vaccum_runing_loop,
	vaccum_suck_01,
	vaccum_suck_02,
	vaccum_suck_03,
	vaccum_turn_off,
	vaccum_turn_on,
	place_kitchen_tray,
	place_scrubber,
	place_purse,
	blinds_open,
	place_wooden_spoon,
	move_statue,
	roof_repair,
	plant_pop,
	notification_shop_coins,
	number_count_notification,
	time_runnung_out_notification_tick,
	times_up_negative_logo,
	win_screen_heavenly_loop,
	star_collect,
	bg_cq_map_01,
	musicclip_bg_cq_gameplay_02,
	place_cutlery,
	move_plastic_bottle,
	place_plier,
	lamp_move_big,
	foley_soldier_gear_equip_metal_clip_move_01,
	briefcase_close,
	cage_door_close,
	towel_place,
	drawer_close,
	toilet_seat_down,
	kitchen_stuff_move,
	milk_box,
	wooden_bowl,
	metal_clock_small,
	ceramic_plate_place,
	small_glass_cabinet_close,
	rubber_washing_machine,
	place_box,
	pause_bubbles_loop,
	pause_click_in,
	pause_click_out,
	musicclip_bg_cq_gameplay_03,
	move_belt,
	silverware_placed,
	place_small_can,
	ambulance_siren,
	water_drain,
	chest_cq,
	trowel,
	place_rope,
	place_hammer,
	place_helmet,
	place_pillow,
	notification_achievement,
	notification_achievement_collected,
	notification_new_task,
	place_plastic_foley,
	place_wrench,
	close_tool_shed_door,
	metal_door_hatch_close,
	move_sword_metal,
	place_move_metal_object,
	skip_ready,
	hint_ready,
	ho_punish_alert,
	notification_dissapear,
	leaf_blower_loop,
	leaf_blower_start,
	leaf_blower_stop,
	swap_sound,
	glow_shimmer_long,
	mg_compartment_slide_open,
	mg_place_gear,
	mg_take_gear,
	mg_glow_finished,
	mg_big_gear_connect,
	mg_gear_rotate_loop,
	mg_small_gear_connect,
	mg_correct_pair_found,
	/// <summary>
	/// The trailing comma after the last member is legal C# and adds no member, and
	/// mg_wrong_pair_found has the highest value, 538; a new cue placed anywhere above it would
	/// change the numbers of the cues below.
	/// </summary>
	mg_wrong_pair_found,
}

/// <summary>
/// Dialog identifiers are numbered from PauseDialog = 0 to MinigameHelpDialog = 82. Names that
/// differ only by a Hub, Gameplay, Settings or Additive suffix are separate members with their own
/// values.
/// </summary>
public enum DialogIDs
{
	PauseDialog,
	SettingsDialog,
	ChooseLevel,
	LevelDone,
	MainMenu,
	GamePlayMenu,
	HelpDialog,
	MainShopDialog,
	CoinsShopDialog,
	HintsShopDialog,
	SkipsShopDialog,
	NoInternetDialog,
	SuccessfulPurchaseDialog,
	UnsuccessfulPurchaseDialog,
	CongratulationsDialog,
	SpecialOfferDialog,
	ConfirmRestartDialog,
	PrivacyPolicyDialog,
	ChooseLanguageDialog,
	TermsOfUseDialog,
	SaveLoadDialog,
	ResetProgressDialog,
	SpinTheWheelDialog,
	SpinCollectRewardDialog,
	QuitGameDialog,
	MainSettings,
	ResetLevelDialog,
	TutorialCompleteDialog,
	TutorialDialog,
	ToolsDialog,
	MainHub,
	ChoseLevlFromHub,
	TasksDialog,
	CutsceneDialog,
	CharacterDialoguesDialog,
	UpgradeDialogue,
	IntroDialog,
	HubSettingsDialog,
	PrivacyPolicyDialogHub,
	TermsOfUseDialogHub,
	LanguagesDialogHub,
	ShineDialog,
	DayCompleteDialog,
	DemoDialog,
	OutOfLevels,
	CreditsDialog,
	ShopDialog,
	ShopHintDialog,
	ShopSkipDialog,
	ShopTimeDialog,
	ShopEnergyDialog,
	ShopDialogGameplay,
	TimeOutDialog,
	ShopTimeDialogOutOfTime,
	ShopDialogAdditive,
	ShopEnergyDialogGameplay,
	NoInternetDialogSettings,
	OutOfStarsDialog,
	AreYouSureExitDialog,
	RateUsDialog,
	RewardShopHubDialog,
	StarterPackDialog,
	OutOfStarsHubDialog,
	SkipConfirmDialog,
	BannerInfoDialog,
	AchievementsDialog,
	DailyRewardDialog,
	EventsListDialog,
	EventsDialog,
	DailyPrizeDialog,
	RewardDailyHubDialog,
	DailyRewardAnimationDialog,
	DailyOfferDialog,
	NoAdDialog,
	MoreGamesDialog,
	AreYouSureQuitDialog,
	ExtrasDialog,
	MusicDialog,
	WallpapersDialog,
	ExtraStoryDialog,
	GameCompleteDialog,
	NewToolDialog,
	MinigameHelpDialog
}

/// <summary>
/// none is declared last, as 2, so the zero default of an unset field is left, not none.
/// </summary>
public enum DialogueSide
{
	left,
	right,
	none
}

/// <summary>
/// Numeric order matches declaration order, EASY = 0 to HARD = 2, so any less-than or greater-than
/// test between members relies on it.
/// </summary>
public enum Difficulty
{
	EASY,
	MEDIUM,
	HARD
}

/// <summary>
/// NONE = 0 is what an unassigned field of this type holds; HOLD is 1 and LOOP is 2.
/// </summary>
public enum DirectorWM
{
	NONE,
	HOLD,
	LOOP
}

/// <summary>
/// LEVEL_WIN = 0 is the value an unset condition field holds.
/// </summary>
public enum EventIncrementCondition
{
	LEVEL_WIN,
	LEVEL_IN_ROW,
	LEVEL_WIN_FIRST_TRY
}

/// <summary>
/// DATE = 0, LEVEL_REACHED = 1 and CUSTOM = 2, so an unset starting condition reads as DATE.
/// </summary>
public enum EventStartingCondition
{
	DATE,
	LEVEL_REACHED,
	CUSTOM
}

/// <summary>
/// Windows are numbered from NoMistakeIntro = 0 to NoMistakeEnded = 5, in the order declared.
/// </summary>
public enum EventWindowsList
{
	NoMistakeIntro,
	NoMistakeMain,
	NoMistakeInfo,
	NoMistakeStreakOver,
	NoMistakeExpired,
	NoMistakeEnded
}

/// <summary>
/// Goal kinds are numbered PICK = 0 to LEAFBLOWER = 24, so an unset goal reads as PICK.
/// </summary>
public enum GoalType
{
	PICK,
	MOVE,
	DRAG,
	BRUSH,
	VACUUM,
	PAINT,
	AIRFRESHENER,
	BUGSPRAY,
	CLOTHSPRAY,
	FIX,
	TROWEL,
	WEBSTER,
	/// <summary>
	/// STARS_SPENT = 12 begins the members that have no same-named InteractableAction member;
	/// LEAFBLOWER, appended last at 24, is the only exception.
	/// </summary>
	STARS_SPENT,
	DECOR_CHANGE,
	DAYS_IN_A_ROW,
	LEVELS_IN_A_ROW,
	SPEND_ENERGY,
	START_NEW_DAY,
	IN_GAME_PURCHASE,
	USE_TIME,
	USE_HINT,
	USE_SKIP,
	BEAT_LEVEL_LAST_SECOND,
	READ_DIALOGUES,
	LEAFBLOWER
}

/// <summary>
/// SKIP is 0 and therefore the default, and HINT is 1.
/// </summary>
public enum HelpType
{
	SKIP,
	HINT
}

/// <summary>
/// Items must both order themselves against each other through IComparable&lt;T&gt; and carry their
/// own heap position.
/// </summary>
public interface IHeapItem<T> : System.IComparable<T>
{
	/// <summary>
	/// Because the position is settable, whatever holds the item can record where it sits and
	/// update that value as items move, instead of searching for it.
	/// </summary>
	int HeapIndex
	{
		get;
		set;
	}
}

/// <summary>
/// These values are separate from the BGEventSystem EventType enum; a MOWER_RACE here and a
/// MowerRace there are different types and cannot be compared without a cast.
/// </summary>
public enum IngameEventType
{
	MOWER_RACE,
	LEVEL_STREAK,
	HO_WEEK,
	UPGRADE_EVENT
}

/// <summary>
/// Many names match GoalType, but the two enums order them differently, so a numeric cast does not
/// keep the name: GoalType.PICK is 0, which cast to this enum gives NONE, and GoalType.WEBSTER (11)
/// gives TROWEL.
/// </summary>
public enum InteractableAction
{
	/// <summary>
	/// NONE = 0 makes an unassigned action mean no action, and it moves PICK to 1 here.
	/// </summary>
	NONE,
	PICK,
	MOVE,
	DRAG,
	BRUSH,
	CLOTHSPRAY,
	PAINT,
	VACUUM,
	WEBSTER,
	BUGSPRAY,
	FIX,
	TROWEL,
	AIRFRESHENER,
	LEAFBLOWER
}

/// <summary>
/// ROOT is 0, JOINT is 1 and HEAD is 2, so an unset joint reads as ROOT.
/// </summary>
public enum JointType
{
	ROOT,
	JOINT,
	HEAD
}

/// <summary>
/// EVENT = 0 is the default dot type, and ACHIEVEMENT is 1.
/// </summary>
public enum NotificationDotType
{
	EVENT,
	ACHIEVEMENT
}

/// <summary>
/// Actions are numbered from PLAY_NEXT_LINE = 0 to PLAY_NEXT_CUTSCENE = 5, and PLAY_NEXT_LINE is
/// also what an unset field holds.
/// </summary>
public enum OverrideActions
{
	PLAY_NEXT_LINE,
	FINISH_DIALOGUE,
	PLAY_TRANSITION_SCREEN,
	PLAY_CHARACTER_ANIMATION,
	START_UPGRADE,
	PLAY_NEXT_CUTSCENE
}

/// <summary>
/// Colors are numbered RED = 0 to GREEN = 4.
/// </summary>
public enum RopeColor
{
	RED,
	BLUE,
	PINK,
	YELLOW,
	GREEN
}

/// <summary>
/// Because this enum is in the global namespace, the bare name State inside namespace BGEventSystem
/// resolves to that namespace's own State enum, and this one must be written as global::State
/// there.
/// </summary>
[System.Serializable]
public enum State
{
	MAIN_HUB,
	GAMEPLAY
}

/// <summary>
/// Three value kinds, numbered FLOATING = 0 to STRINGTYPE = 2.
/// </summary>
public enum TipPrefs
{
	FLOATING,
	INTEGER,
	STRINGTYPE
}

/// <summary>
/// SHOW_DIALOG = 0 is the default entry kind; PLAY_CUTSCENE is 1 and START_TUTORIAL is 2.
/// </summary>
public enum UIQueueType
{
	SHOW_DIALOG,
	PLAY_CUTSCENE,
	START_TUTORIAL
}

/// <summary>
/// WALLPAPER_1 is 0, not 1, so each member's number is one less than its suffix, and WALLPAPER_8 is
/// 7.
/// </summary>
public enum Wallpaper
{
	WALLPAPER_1,
	WALLPAPER_2,
	WALLPAPER_3,
	WALLPAPER_4,
	WALLPAPER_5,
	WALLPAPER_6,
	WALLPAPER_7,
	WALLPAPER_8
}

/// <summary>
/// UP = 0 and DOWN = 1.
/// </summary>
public enum WebPosition
{
	UP,
	DOWN
}

/// <summary>
/// UNKNOWN = 0 is both the first error kind and the value of an unset field.
/// </summary>
public enum YandexAppMetricaRequestDeviceIDError
{
	UNKNOWN,
	NETWORK,
	INVALID_RESPONSE
}

/// <summary>
/// The underlying type is int, so a negative member value is allowed.
/// </summary>
public enum YandexAppMetricaRequestTrackingStatus
{
	/// <summary>
	/// The explicit -1 sets where counting starts, and later members continue from it:
	/// NotDetermined = 0, Restricted = 1, Denied = 2, Authorized = 3.
	/// </summary>
	Unavailable = -1,
	/// <summary>
	/// Since NotDetermined lands on 0, it, not Unavailable, is the default of an unset field.
	/// </summary>
	NotDetermined,
	Restricted,
	Denied,
	Authorized
}
