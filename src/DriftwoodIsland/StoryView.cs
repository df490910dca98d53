/*
 * Drives story playback: each frame after the collection loads, the first pending story is opened
 * and started in a global reader unless it is already reading, and that reader's events are
 * forwarded to the logbook, the fight view, sounds and other views. A second reader is used only
 * to look up a story's enemy, leaving the global reader's position untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland
{
    public class StoryView : BasicView
    {
        [SerializeField, Header("Sound")] AudioSource audioSource;

        [SerializeField]
        AudioClip clickClip;

        [SerializeField]
        AudioClip pageTurnClip;

        StoryReader globalStoryReader;
        StoryReader locationStoryReader;

        List<Story> stories;

        /// <summary>
        /// Set in Awake; the last StoryView to wake is the one reachable here.
        /// </summary>
        public static StoryView instance;

        protected override void Awake()
        {
            base.Awake();

            globalStoryReader = new StoryReader();
            locationStoryReader = new StoryReader();
            globalStoryReader.onStart.AddListener(OnStart);
            globalStoryReader.onEnd.AddListener(OnEnd);

            globalStoryReader.onRead.AddListener(OnRead);
            globalStoryReader.onStoryChoice.AddListener(OnStoryChoice);
            globalStoryReader.onStoryBlock.AddListener(OnStoryBlock);
            globalStoryReader.onFightEvent.AddListener(OnFight);

            instance = this;
        }

        void Update()
        {
            if (!Collection.IsLoaded)
            {
                return;
            }

            // Re-fetched every frame, so a story becomes eligible as soon as Collection lists it.
            stories = Collection.GetStories();
            // LEARN: Run story
            if (stories.Count > 0 && !globalStoryReader.IsReading)
            {
                LogbookView.instance.Show();
                globalStoryReader.Open(stories[0]);
                globalStoryReader.Start();
                return;
            }
        }

        public Enemy GetEnemy(Story story)
        {
            locationStoryReader.Open(story);
            var enemy = locationStoryReader.FindEnemy();
            locationStoryReader.Close();
            return enemy;

        }

        void OnStart()
        {
            LogbookView.instance.AddLogStart();
        }

        void OnStoryBlock(StoryBlock block)
        {
            // Blocks are logged against the location of the story currently being read.
            LogbookView.instance.AddLog(block, false, globalStoryReader.Current.Location);
        }

        void OnStoryChoice(StoryChoice choice)
        {
            LogbookView.instance.AddChoice(choice);
        }

        void OnRead()
        {
            // NOTE: This should actually be "Continue", but for some reason it is called "Read", probably legacy
            LogbookView.instance.RemoveChoice();
            PlayPageTurn();
        }
        /// <summary>
        /// Refreshes the explore and people views once a story ends, after the click sound.
        /// </summary>
        void OnEnd()
        {
            PlayClick();

            Game.ExploreView.Refresh();
            Game.PeopleView.Refresh();
        }

        void OnFight(Fight data)
        {
            FightView.instance.StartFight(data);
        }

        private void PlayClick()
        {
            // Both sounds share one AudioSource, so starting one cuts off the other.
            audioSource.clip = clickClip;
            audioSource.Play();
        }

        private void PlayPageTurn()
        {
            audioSource.clip = pageTurnClip;
            audioSource.Play();
        }
    }
}
