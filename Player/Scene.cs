/*
 * Lists the scene's root objects for Program, which hands the array to EngineLoop.LoadScene before
 * running the frame loop. Each SceneObject pairs a name with the component types to put on it, and
 * the main camera also carries the MainCamera tag. The roots group the camera, the Loader, Game,
 * the social connections on one SocialManager object, the managers on one Managers object, the
 * canvas, and one object for each dialog view and button.
 */
using System;
using DriftwoodIsland;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The game's scene as Unity would load it: its root objects and their components. Everything
    /// else (the main views under Game, widgets, assets) is filled in by the engine stand-in.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Builds a new array and new SceneObjects on each call, so changes to a returned object do
        /// not carry into the next call's result.
        /// </summary>
        public static SceneObject[] Roots ()
        {
            // The connection components share the SocialManager object because SocialManager
            // collects them with GetComponents, so moving one onto another root would leave it out
            // of that collection. Components such as BuildManager, DailyRewardView and
            // DamselManager set a static instance in Awake, so each appears on one object; a
            // second copy would overwrite that reference with whichever woke last.
            return new [] {
                new SceneObject ("Main Camera", typeof(Camera), typeof(ImageEffectDistort)) { Tag = "MainCamera" },
                new SceneObject ("Loader", typeof(Loader)),
                new SceneObject ("Game", typeof(Game)),
                new SceneObject ("SocialManager", typeof(SocialManager), typeof(PlayfabConnection), typeof(FacebookConnection),
                    typeof(GamecenterConnection), typeof(GoogleplayConnection), typeof(KongregateConnection)),
                new SceneObject ("Managers", typeof(Icons), typeof(ChoiceTemplates), typeof(ColorTemplates), typeof(FontManager),
                    typeof(LocalizationManager), typeof(ShopManager), typeof(MissingManager), typeof(StoryManager), typeof(WantManager),
                    typeof(PersonManager), typeof(ForageManager), typeof(BuildManager), typeof(LaborManager), typeof(ExploreManager),
                    typeof(RehabManager), typeof(PirateManager), typeof(HuntManager), typeof(DamselManager),
                    typeof(TempleManager), typeof(ValuePackManager), typeof(DailyRewardManager), typeof(LivePackManager), typeof(LiveEventManager)),
                new SceneObject ("Canvas", typeof(Canvas), typeof(DialogCanvas)),
                new SceneObject ("LogbookView", typeof(LogbookView)),
                new SceneObject ("FightView", typeof(FightView)),
                new SceneObject ("MissingView", typeof(MissingView)),
                new SceneObject ("ToastView", typeof(ToastView)),
                new SceneObject ("ConfirmationView", typeof(ConfirmationView)),
                new SceneObject ("CardPackView", typeof(CardPackView)),
                new SceneObject ("DailyRewardView", typeof(DailyRewardView)),
                new SceneObject ("ValueOfferView", typeof(ValueOfferView)),
                new SceneObject ("RecoveryView", typeof(RecoveryView)),
                new SceneObject ("PermissionsView", typeof(PermissionsView)),
                new SceneObject ("BirdCageInfoView", typeof(BirdCageInfoView)),
                new SceneObject ("DialogGarden", typeof(DialogGarden)),
                new SceneObject ("DialogGardenWinter", typeof(DialogGardenWinter)),
                new SceneObject ("SettingsView", typeof(SettingsView)),
                new SceneObject ("FacebookButton", typeof(FacebookButton)),
                new SceneObject ("GoogleplayButton", typeof(GoogleplayButton)),
                new SceneObject ("KongregateButton", typeof(KongregateButton)),
                new SceneObject ("GamecenterButton", typeof(GamecenterButton)),
                new SceneObject ("SettingsButton", typeof(SettingsButton)),
                new SceneObject ("PeopleButton", typeof(PeopleButton)),
                new SceneObject ("ShopButton", typeof(ShopButton)),
                new SceneObject ("RewardButton", typeof(RewardButton)),
                new SceneObject ("GardenButton", typeof(GardenButton)),
                new SceneObject ("LaborTrackerView", typeof(LaborTrackerView)),
            };
        }
    }
}
