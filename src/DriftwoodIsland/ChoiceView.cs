/*
 * Turns a StoryChoice into a choice button: assigning it resets the button, builds the label from
 * the uppercased text plus price tags, colours it by choice kind, and enables it only when the
 * cost can be paid or bought. While the button is held, a coroutine pays through ShopManager and
 * raises onSelect every tenth of a second that the price is met.
 */
using System;
using System.Collections;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class ChoiceView : BasicView
    {
        [SerializeField]
        protected ChoiceButton choiceButton;
        protected bool isButtonDown = true;
        protected bool interaction = true;

        private StoryChoice storyChoice;
        private string normalString = string.Empty;
        private string shadowString = string.Empty;
        private WaitForSeconds triggerWait = new WaitForSeconds(0.1f);
        private Coroutine triggerCoroutine;

        public StoryChoiceEvent onSelect = new StoryChoiceEvent();

        public bool Interaction
        {
            get { return interaction; }
            set { interaction = value; }
        }

        public StoryChoice StoryChoice
        {
            get { return storyChoice; }
            set
            {
                // Init runs first, so the button's size, its green default type and its handlers
                // are reset before Prepare and Refresh apply the new choice.
                Init();
                storyChoice = value;
                Prepare();
            }
        }

        public override void Init ()
        {
            base.Init();
            choiceButton.Init();
            choiceButton.Size = ChoiceSize.Big;
            choiceButton.Type = ChoiceType.Green;
            // Clearing each delegate before adding to it keeps exactly one handler, because Init
            // runs again on every StoryChoice assignment.
            choiceButton.onDown = null;
            choiceButton.onDown += OnDown;
            choiceButton.onUp = null;
            choiceButton.onUp += OnUp;
        }

        private void OnDown(PointerEventData eventData)
        {
            isButtonDown = true;
            triggerCoroutine = StartCoroutine(TriggerCoroutine());
        }

        private void OnUp(PointerEventData eventData)
        {
            isButtonDown = false;
            if (triggerCoroutine != null)
            {
                StopCoroutine(triggerCoroutine);
            }
        }

        private IEnumerator TriggerCoroutine()
        {
            // The first tick runs as soon as the button is pressed. Holding for 0.25 seconds gives
            // ticks at 0, 0.1 and 0.2, so up to three payments and selections. OnUp stops the
            // loop.
            while(isButtonDown)
            {
                if (interaction)
                {
                    if (ShopManager.instance.CanPay(storyChoice.costGain))
                    {
                        ShopManager.instance.TryToPay(storyChoice.costGain);
                        onSelect.Invoke(storyChoice);
                    }
                    else
                    {
                        ShopManager.instance.TryToPay(storyChoice.costGain);    
                    }
                }
                yield return triggerWait;
            }
        }

        private void Prepare()
        {
            normalString = shadowString = storyChoice.text.ToUpper();
            var priceTags = ShopManager.instance.PriceTags(storyChoice.costGain);
            foreach(var priceTag in priceTags)
            {
                var subString = DisplayUtil.ToString(priceTag, true, true, false);
                normalString += subString;
                shadowString += subString;
            }
            choiceButton.NormalString = normalString;
            choiceButton.ShadowString = shadowString;
            Refresh();
        }

        public override void Refresh()
        {
            choiceButton.Size = ChoiceSize.Big;
            // The branches are checked in order, so a choice that is both fight and cost turns
            // purple. A choice that matches none of them keeps the type last set, which is green
            // after Init.
            if (storyChoice.isFight || storyChoice.isContinue)
            {
                choiceButton.Type = ChoiceType.Purple;
            }
            else if(storyChoice.isEscape || storyChoice.isCost)
            {
                choiceButton.Type = ChoiceType.Red;
            }
            else if(storyChoice.isStory || storyChoice.isEnd || storyChoice.isShortcut)
            {
                choiceButton.Type = ChoiceType.Yellow;
            }

            // CanPay runs before the canPay and canBuy flags on costGain are read, and its return
            // value is not used here.
            ShopManager.instance.CanPay(storyChoice.costGain);
            choiceButton.Active = storyChoice.costGain.canPay || storyChoice.costGain.canBuy;
        }

        public override void Clear()
        {
            // Dropping the listeners stops subscribers of this choice from receiving later
            // selections.
            onSelect.RemoveAllListeners();
            choiceButton.Clear();
            base.Clear();
        }
    }
}
