/*
 * Turns string keys into fixed English display text. The public Get passes the key to GetImpl,
 * whose single switch returns the literal for each known key and returns the key itself for any
 * other. There is no language selection and no external table: every text lives in the switch, so
 * adding or changing a text means editing a case here. Some texts carry {0} or {1} placeholders
 * for the caller to fill, for example with string.Format, because the lookup does no formatting of
 * its own.
 */
namespace BRIBEVEL.Kart.Utils
{
    /// <summary>
    /// Class responsible for translating string keys to given language
    /// </summary>
    public static class Localization
    {
        #region Public methods
        /// <summary>
        /// Translate a string key into string for given language.
        /// </summary>
        /// <param name="key">String key</param>
        public static string Get(string key)
        {
            // Adds nothing to the lookup and returns exactly what GetImpl returns, including the
            // unchanged key when no case matches.
            return GetImpl(key);
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Matching is exact and case-sensitive, so "Offer" matches while "offer" falls through to
        /// the default and comes back unchanged.
        /// </summary>
        static string GetImpl(string key)
        {
            // Case labels must be unique constants, so each key can appear only once; a second
            // case with the same key does not compile. Different keys may share a text, as
            // "cancel" and "cancel_caps" both give "CANCEL".
            switch (key)
            {
                // The displayed text often differs from the key's wording: "kart_level_up_title"
                // shows "TAP TO ADD". Find a text to change by its key, not by searching for what
                // appears on screen.
                case "kart_level_up_title": return "TAP TO ADD";
                case "maxed_out": return "MAXED OUT";
                case "race_for_prizes": return "Race to get awesome prizes!";
                case "level_up": return "Level Up";
                case "rank_up": return "Rank Up";
                case "rank": return "Rank";
                case "level": return "Level";
                // Tab captions are named differently from their keys: "consumable" shows "Items",
                // "gacha" shows "Chests" and "iap_tab" shows "Gems".
                case "consumable": return "Items";
                case "reward": return "Reward";
                case "gacha": return "Chests";
                case "iap_tab": return "Gems";
                case "gold_tab": return "Gold";
                case "level_already_max": return "You've reached the maximum Level! Upgrade your Rank to unlock more levels.";
                case "rank_already_max": return "You've reached the maximum Rank!";
                case "offer_tab": return "Offers";
                case "need_level_up_kart": return "You need to level up your Kart!";
                case "need_rank_up_items": return "You need more items to Rank Up!";
                case "dont_have_items": return "You don't have items.";
                case "no_level_item_selected": return "Select at least one item to Level Up!";
                case "no_rank_item_selected": return "Select at least one item to Rank Up!";
                // Two keys cover the same gold shortage. The "_race" variant adds a suggestion,
                // and the caller decides which key to pass; the lookup never chooses between them.
                case "not_enough_soft": return "Not enough gold!";
                case "not_enough_soft_race": return "Not enough gold! Go race to get more.";
                case "not_enough_hard": return "Not enough gems!";
                case "failed_to_start_race": return "Failed to start race.";
                case "not_enough_energy": return "Not enough gasoline!";
                case "no_kart_selected": return "No kart selected.";
                case "kart_broken_fail": return "This kart is broken.";
                case "select_items_to_sell": return "Select items to sell";
                case "select_all": return "Select All";
                case "sell": return "Sell";
                case "races_text": return "races";
                case "rewards": return "REWARDS";
                case "no_rewards": return "NO REWARDS";
                case "select_item_from_list": return "Consumable items";
                case "error": return "Error";
                case "quick_race": return "Quick Race";
                case "quick_race_description": return "Race a random track to get coins and items to upgrade your karts.";
                case "congratulations": return "Congratulations!";
                case "cancel": return "CANCEL";
                case "change": return "CHANGE";
                case "confirm": return "CONFIRM";
                case "are_you_sure": return "ARE YOU SURE?";
                case "energy_refill": return "GASOLINE REFILL";
                // Casing comes straight from these literals, so "claim" is shown lower-case next
                // to upper-case button texts unless the caller changes it.
                case "claim": return "claim";
                case "claim_max": return "Claim max";
                case "claim_before_expire": return "Claim before they expire!";
                case "select_max": return "Select max";
                case "challenging_race": return "CHALLENGING RACE";
                // The text takes two placeholders, the recommended CC and the player's best kart
                // CC according to its wording. For example, string.Format(text, 120, 95) ends with
                // "a kart with 120CC.\n\nYour best kart: 95CC". The double \n leaves a blank line
                // between the two sentences.
                case "challenging_race_desc": return "For this race is recommended a kart with {0}CC.\n\nYour best kart: {1}CC";
                // This has the same layout as the text above, but "required" is wrapped in a
                // <color> rich-text tag. The tag only renders as a colour in a text component with
                // rich text enabled; otherwise its characters show literally.
                case "required_race_desc": return "For this race is <color=#EA6D00>required</color> a kart with {0}CC.\n\nYour best kart: {1}CC";
                case "cancel_caps": return "CANCEL";
                case "upgrade_kart_caps": return "UPGRADE KART";
                case "start_race_caps": return "START RACE";
                case "go_to_store_caps": return "KART SHOP";
                // The rank gem names contain a \n, so each one shows on two lines ("Tier 1" above
                // "Basic Gem"). The level stone names below stay on one line.
                case "rankUpBasic1": return "Tier 1\nBasic Gem";
                case "rankUpBasic2": return "Tier 2\nBasic Gem";
                case "rankUpBasic3": return "Tier 3\nBasic Gem";
                case "rankUpBasic4": return "Tier 4\nBasic Gem";
                case "rankUpBasic5": return "Tier 5\nBasic Gem";
                case "levelUpBasic1": return "T1 Level Stone";
                case "levelUpBasic2": return "T2 Level Stone";
                case "levelUpBasic3": return "T3 Level Stone";
                case "levelUpBasic4": return "T4 Level Stone";
                case "levelUpBasic5": return "T5 Level Stone";

                case "endurance1": return "Endurance Recover 1";
                case "endurance2": return "Endurance Recover 2";
                case "endurance3": return "Endurance Recover 3";
                case "endurance4": return "Endurance Recover 4";
                case "endurance5": return "Endurance Recover 5";
                // Stacked case labels fall through to one return, so all five endurance
                // description keys share a single text. The caller fills its {0} with the recover
                // amount; with 30 the text reads "Recovers 30 endurance points from a single party
                // kart at single player mode".
                case "endurance1_desc":
                case "endurance2_desc":
                case "endurance3_desc":
                case "endurance4_desc":
                case "endurance5_desc":
                    return "Recovers {0} endurance points from a single party kart at single player mode";
                case "teamEndurance1": return "Team Endurance Recover 1";
                case "teamEndurance2": return "Team Endurance Recover 2";
                case "teamEndurance3": return "Team Endurance Recover 3";
                case "teamEndurance4": return "Team Endurance Recover 4";
                case "teamEndurance5": return "Team Endurance Recover 5";
                // The five team variants share one text the same way. Unlike the single-kart text,
                // this one ends with a period.
                case "teamEndurance1_desc":
                case "teamEndurance2_desc":
                case "teamEndurance3_desc":
                case "teamEndurance4_desc":
                case "teamEndurance5_desc":
                    return "Recovers {0} endurance points from all party karts at single player mode.";
                case "rebuild1": return "Rebuild Kart 1";
                case "rebuild2": return "Rebuild Kart 2";
                case "rebuild3": return "Rebuild Kart 3";
                // The three rebuild description keys share one text, whose {0} is the number of
                // endurance points the rebuilt kart is given.
                case "rebuild1_desc":
                case "rebuild2_desc":
                case "rebuild3_desc":
                    return "Rebuilds a broken kart with {0} endurance points.";
                case "teamRebuild1": return "Team Rebuild Kart 1";
                case "teamRebuild2": return "Team Rebuild Kart 2";
                case "teamRebuild3": return "Team Rebuild Kart 3";
                // The team rebuild descriptions are shared in the same way and also take one {0}
                // for the endurance points.
                case "teamRebuild1_desc":
                case "teamRebuild2_desc":
                case "teamRebuild3_desc":
                    return "Rebuilds all broken karts from party with {0} endurance points.";
                case "energyRefill": return "Gas Refill";
                case "energyRefill_desc": return "Refills gas tank.";
                // These prompts end with a colon, so a caller can show the item to buy right after
                // the text.
                case "get_refill_item": return "Buy tank to refill gas:";
                case "get_rebuild_item": return "Buy tools to rebuild up kart:";
                case "get_endurance_item": return "Buy endurance recover to fix kart:";
                case "level_items": return "Level Stones";
                case "rank_items": return "Rank Gems";

                // Most cup keys read cup_<season>_<theme>, and many of them map to the same name:
                // "cup_summer_sword", "cup_winter_sword" and "cup_moon_sword" all show "Sword
                // Cup". The shown name alone therefore does not tell which cup it is.
                case "cup_tutorial_0": return "Starter Cup 1";
                case "cup_tutorial_1": return "Starter Cup 2";
                case "cup_summer_sword": return "Sword Cup";
                case "cup_summer_games": return "Games Cup";
                case "cup_summer_movies": return "Movies Cup";
                case "cup_summer_book": return "Book Cup";
                case "cup_autumn_sports": return "Sports Cup";
                case "cup_autumn_earth": return "Earth Cup";
                case "cup_autumn_history": return "History Cup";
                case "cup_autumn_cartoon": return "Cartoon Cup";
                case "cup_winter_earth": return "Earth Cup";
                case "cup_winter_sword": return "Sword Cup";
                case "cup_winter_sports": return "Sports Cup";
                case "cup_winter_movies": return "Movies Cup";
                case "cup_spring_games": return "Games Cup";
                case "cup_spring_cartoon": return "Cartoon Cup";
                case "cup_spring_book": return "Book Cup";
                case "cup_spring_history": return "History Cup";
                case "cup_sun_movies": return "Movies Cup";
                case "cup_sun_history": return "History Cup";
                case "cup_sun_games": return "Games Cup";
                case "cup_sun_sports": return "Sports Cup";
                case "cup_moon_book": return "Book Cup";
                case "cup_moon_cartoon": return "Cartoon Cup";
                case "cup_moon_sword": return "Sword Cup";
                case "cup_moon_earth": return "Earth Cup";
                // From this group on, the theme part of the key no longer appears in the text: all
                // four "cup_planet_*" keys read "Planet Cup", and each later group takes its name
                // from the season part. As a result, "Earth Cup" is returned both for the
                // "cup_earth_*" keys and for the earth themes of earlier seasons.
                case "cup_planet_book": return "Planet Cup";
                case "cup_planet_cartoon": return "Planet Cup";
                case "cup_planet_sword": return "Planet Cup";
                case "cup_planet_earth": return "Planet Cup";
                case "cup_star_book": return "Star Cup";
                case "cup_star_cartoon": return "Star Cup";
                case "cup_star_sword": return "Star Cup";
                case "cup_star_earth": return "Star Cup";
                case "cup_water_book": return "Water Cup";
                case "cup_water_cartoon": return "Water Cup";
                case "cup_water_sword": return "Water Cup";
                case "cup_water_earth": return "Water Cup";
                case "cup_earth_book": return "Earth Cup";
                case "cup_earth_cartoon": return "Earth Cup";
                case "cup_earth_sword": return "Earth Cup";
                case "cup_earth_earth": return "Earth Cup";
                case "cup_wind_book": return "Wind Cup";
                case "cup_wind_cartoon": return "Wind Cup";
                case "cup_wind_sword": return "Wind Cup";
                case "cup_wind_earth": return "Wind Cup";
                case "cup_fire_book": return "Fire Cup";
                case "cup_fire_cartoon": return "Fire Cup";
                case "cup_fire_sword": return "Fire Cup";
                case "cup_fire_earth": return "Fire Cup";
                case "cup_speed_book": return "Speed Cup";
                case "cup_speed_cartoon": return "Speed Cup";
                case "cup_speed_sword": return "Speed Cup";
                case "cup_speed_earth": return "Speed Cup";
                case "cup_gravity_book": return "Gravity Cup";
                case "cup_gravity_cartoon": return "Gravity Cup";
                case "cup_gravity_sword": return "Gravity Cup";
                case "cup_gravity_earth": return "Gravity Cup";
                case "cup_energy_book": return "Energy Cup";
                case "cup_energy_cartoon": return "Energy Cup";
                case "cup_energy_sword": return "Energy Cup";
                case "cup_energy_earth": return "Energy Cup";
                case "cup_force_book": return "Force Cup";
                case "cup_force_cartoon": return "Force Cup";
                case "cup_force_sword": return "Force Cup";
                case "cup_force_earth": return "Force Cup";

                // Event cups are named by difficulty rather than by season or theme.
                case "event_cup_easy": return "Easy Cup";
                case "event_cup_medium": return "Medium Cup";
                case "event_cup_hard": return "Hard Cup";
                case "event_cup_expert": return "Expert Cup";

                case "ranked_cup_extra": return "Extra Cup";
                case "ranked_cup_start": return "Start Cup";
                case "ranked_cup_ultra": return "Ultra Cup";
                case "ranked_cup_maximon": return "Maximon Cup";
                case "ranked_cup_readford": return "Readford Cup";

                // The season keys use the same name parts as the cup keys above (summer, autumn,
                // planet, force and so on), so one name part appears in both key families.
                case "season_tutorial_0": return "Starter Season 1";
                case "season_tutorial_1": return "Starter Season 2";
                case "season_summer": return "Summer Season";
                case "season_autumn": return "Autumn Season";
                case "season_winter": return "Winter Season";
                case "season_spring": return "Spring Season";
                case "season_sun": return "Sun Season";
                case "season_moon": return "Moon Season";
                case "season_planet": return "Planet Season";
                case "season_star": return "Star Season";
                case "season_water": return "Water Season";
                case "season_earth": return "Earth Season";
                case "season_wind": return "Wind Season";
                case "season_fire": return "Fire Season";
                case "season_speed": return "Speed Season";
                case "season_gravity": return "Gravity Season";
                case "season_energy": return "Energy Season";
                case "season_force": return "Force Season";
                case "season_event_bribevel": return "BRIBEVEL Season";

                // The series names follow a series_<name> pattern and form their own group,
                // separate from seasons and cups.
                case "series_tutorial": return "Starter Series";
                case "series_novice": return "Novice Series";
                case "series_pro": return "Pro Series";
                case "series_master": return "Master Series";
                case "series_legend": return "Legend Series";
                case "series_event_1": return "Event Series One";

                case "ok": return "OK";
                case "open_now": return "OPEN NOW";
                case "new_kart_unlocked": return "NEW KART UNLOCKED";
                case "gacha_results": return "REWARDS";

                case "gachaFragmentsTier2": return "Tier 2 Chest";
                case "gachaFragmentsTier3": return "Tier 3 Chest";
                case "gachaFragmentsTier4": return "Tier 4 Chest";
                case "gachaFragmentsTier5": return "Tier 5 Chest";
                // "gachaFragmentsPremium" and "gachaCurrency" both read "Epic Chest", so two
                // different chest keys show the same name.
                case "gachaFragmentsPremium": return "Epic Chest";
                case "gachaCurrency": return "Epic Chest";
                case "gachaCurrencyConsumable": return "Consumables Chest";
                case "gachaTime": return "Free Chest";
                case "gachaDaily": return "Daily Chest";
                case "gachaSoft": return "Gold Chest";

                // These are the full names of ten stats. The matching "_text_short" keys below
                // give short labels for the same stats, formed by appending "_short" to each key.
                case "acceleration_text": return "Acceleration";
                case "attack_text": return "Attack";
                case "drift_text": return "Drift";
                case "defense_text": return "Defense";
                case "endurance_text": return "Endurance";
                case "handling_text": return "Handling";
                case "topspeed_text": return "Top Speed";
                case "offroad_text": return "Off Road";
                case "mass_text": return "Mass";
                case "turbo_text": return "Turbo";
                // Each short label is exactly three characters, for example "Acc" and "OfR", so
                // abbreviated stat labels keep the same length.
                case "acceleration_text_short": return "Acc";
                case "attack_text_short": return "Att";
                case "drift_text_short": return "Dri";
                case "defense_text_short": return "Def";
                case "endurance_text_short": return "End";
                case "handling_text_short": return "Han";
                case "topspeed_text_short": return "Spd";
                case "offroad_text_short": return "OfR";
                case "mass_text_short": return "Mas";
                case "turbo_text_short": return "Tur";
                // Kart type names use "_type" keys, separate from the stat keys above.
                case "all_around_type": return "All-Around";
                case "attacker_type": return "Attacker";
                case "defender_type": return "Defender";
                case "drifter_type": return "Drifter";
                case "offroad_type": return "Offroad";
                case "speedster_type": return "Speedster";

                case "recommended_cc": return "Recommended CC";
                case "minimum_cc": return "Minimum CC";
                // The text ends with a space so that a number can be appended directly: "Current:
                // " + 150 gives "Current: 150".
                case "current_cc": return "Current: ";
                case "track_first_place_rewards": return "1st place rewards:";
                case "low_endurance": return "Low endurance";
                case "low_endurance_popup_text": return "Your kart is low on endurance, are you sure you want to race with this kart?";
                case "sell_items": return "sell your items and receive:";
                case "already_in_cup_title": return "Cup already ongoing";
                // The caller fills {0} with a cup name. With "Sword Cup" the message becomes
                // "Another cup is unfinished. Quit cup Sword Cup?".
                case "already_in_cup_message": return "Another cup is unfinished. Quit cup {0}?";
                case "account": return "ACCOUNT";
                case "acc_sync_description": return "Back up your saved data and play on multiple devices by linking to one of your accounts.";
                case "audio": return "AUDIO";
                case "support": return "SUPPORT";
                case "support_description": return "The place for technical support or important feedback.";
                case "version": return "VERSION";
                case "connect": return "CONNECT";
                case "disconnect": return "DISCONNECT";

                // Tip keys append "_tip" to the item key. All five level stone tips share
                // identical text, as do the five rank gem tips below, but each still needs its own
                // case because the keys differ.
                case "levelUpBasic1_tip": return "Used on your Karts to upgrade their level. Rewarded by winning on Story Mode.";
                case "levelUpBasic2_tip": return "Used on your Karts to upgrade their level. Rewarded by winning on Story Mode.";
                case "levelUpBasic3_tip": return "Used on your Karts to upgrade their level. Rewarded by winning on Story Mode.";
                case "levelUpBasic4_tip": return "Used on your Karts to upgrade their level. Rewarded by winning on Story Mode.";
                case "levelUpBasic5_tip": return "Used on your Karts to upgrade their level. Rewarded by winning on Story Mode.";

                case "rankUpBasic1_tip": return "Used on your Karts to upgrade their rank. Rewarded by winning on Ranked Mode.";
                case "rankUpBasic2_tip": return "Used on your Karts to upgrade their rank. Rewarded by winning on Ranked Mode.";
                case "rankUpBasic3_tip": return "Used on your Karts to upgrade their rank. Rewarded by winning on Ranked Mode.";
                case "rankUpBasic4_tip": return "Used on your Karts to upgrade their rank. Rewarded by winning on Ranked Mode.";
                case "rankUpBasic5_tip": return "Used on your Karts to upgrade their rank. Rewarded by winning on Ranked Mode.";

                // Unlike the endurance descriptions, these tips hold fixed numbers (30, 75, 165,
                // 270 and 375) rather than a {0}. Any change to an item's recover amount has to be
                // copied into these strings by hand.
                case "endurance1_tip": return "This item can be used to fix 30 endurance points!";
                case "endurance2_tip": return "This item can be used to fix 75 endurance points!";
                case "endurance3_tip": return "This item can be used to fix 165 endurance points!";
                case "endurance4_tip": return "This item can be used to fix 270 endurance points!";
                case "endurance5_tip": return "This item can be used to fix 375 endurance points!";
                // The team tips also hold fixed numbers (20, 50, 100 and 175) written into each
                // string.
                case "teamEndurance1_tip": return "This item can be used to fix all kart by 20 endurance points!";
                case "teamEndurance2_tip": return "This item can be used to fix all kart by 50 endurance points!";
                case "teamEndurance3_tip": return "This item can be used to fix all kart by 100 endurance points!";
                case "teamEndurance4_tip": return "This item can be used to fix all kart by 175 endurance points!";

                case "resource": return "Resource";
                case "xp": return "Experience Point";
                case "gachaTutorial0": return "Novice Chest";
                case "gachaTutorial0_tip": return "Awesome! I bet there is a cool Kart inside.";
                case "gachaFragmentsTier2_tip": return "Find a Tier 2 kart inside!";

                // "soft" is gold and "hard" is gems, as the plain "soft" and "hard" keys further
                // down show.
                case "soft_tip": return "Gold is used to upgrade your Karts with Level Stones and Rank Gems.";
                case "hard_tip": return "Gems are used to purchase exclusive items, like Premium Chest at the store.";
                case "xp_tip": return "Experience points are used to increase your Player Level.";
                case "energyRefill_tip": return "This item can be used to refill all your energy!";
                case "featured_kart_explanation": return "Open Premium Chest for a chance to get this kart!";

                case "open_for": return "Open for";
                case "no_item_to_show_text": return "No item available";
                // This is the only key here that starts with a capital letter. Because matching is
                // case-sensitive, callers must pass "Offer" exactly.
                case "Offer": return "Offer";
                case "iap_error": return "Could not complete transaction";
                case "soft": return "Gold";
                case "hard": return "Gems";
                case "special_offer": return "Special offer!";
                case "needed_more_currency": return "Not enough currency? Check out this special offer:";

                // The offer names use camelCase keys, unlike most of the snake_case keys above.
                case "starterOffer": return "Starter Offer";
                case "firstWinOffer": return "First Win Offer";
                case "firstLossOffer": return "First Loss Offer";
                case "gotKartTier2": return "New Tier 2 Kart Offer";
                case "gotKartTier3": return "New Tier 3 Kart Offer";
                case "gotKartTier4": return "New Tier 4 Kart Offer";
                case "gotKartTier5": return "New Tier 5 Kart Offer";
                case "kartTier1LevelMaxedOffer": return "Kart Tier 1 Maxed Level Offer";
                case "kartTier2LevelMaxedOffer": return "Kart Tier 2 Maxed Level Offer";
                case "kartTier3LevelMaxedOffer": return "Kart Tier 3 Maxed Level Offer";
                case "kartTier4LevelMaxedOffer": return "Kart Tier 4 Maxed Level Offer";
                case "kartTier5LevelMaxedOffer": return "Kart Tier 5 Maxed Level Offer";
                case "afterLevelUpHighCurrency": return "Post Level Up Offer";
                case "afterRankUpLowCurrency": return "Post Rank Up Offer";
                case "finishedSeriesOffer": return "Series Finished Offer";

                // "gachaSoft_desc" writes the amounts 2400 and 9600 into the text itself, so they
                // do not follow any value supplied at run time.
                case "gachaSoft_buy": return "OPEN A GOLDEN CHEST!";
                case "gachaSoft_desc": return "Win 2400 gold coins guaranteed plus the chance to win up to 9600 coins";
                case "gachaCurrency_buy": return "OPEN A KART CHEST!";
                case "gachaCurrency_desc": return "Open and win a kart!";

                // The notification texts contain emoji. In a C# string each of these emoji is a
                // surrogate pair, so string Length counts two characters for each one.
                case "notif_gas_recharged": return "🏎⛽ Your gas tank is filled up ⛽! What are you waiting for? 🏁 Let's race now!";
                case "notif_unlocked": return "🎁 Chest ready to open! 💰💰";
                case "notif_forgot_open": return "👉 You forgot to open a chest! 🎁";
                case "no": return "No";
                case "yes": return "Yes";
                case "in_use": return "In Use";
                case "load_account_title": return "Account Conflict";
                // The \n puts the warning on its own line below the question.
                case "load_account_text": return "Do you want to load the account?\nWarning: current progress will be lost.";
                case "ongoing_tasks": return "ONGOING TASKS";
                case "finished_tasks": return "FINISHED TASKS";
                // "levelUp" is a different key from "level_up" above and gives a different text.
                case "levelUp": return "Kart level up task";
                case "win": return "win races task";
                // An unknown key comes back unchanged, so a missing text shows the raw key on
                // screen instead of failing. A null key matches no case and returns null.
                default: return key;
            }
        }
        #endregion
    }
}
