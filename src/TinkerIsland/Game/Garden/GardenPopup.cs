/*
 * Builds and runs a paged popup for the garden from a GardenPop description. AddContent walks the
 * description's entries from a start index and spawns pooled rows into the scroll view. A "page",
 * "buttonBuyMoves" or "buttonBuyBomb" entry stops the walk and makes the OK button resume at the
 * next entry, so one description can hold several pages. OK runs the current callback or hides the
 * popup. Show and Hide slide the panel and fade a shade, and the close callback runs once after
 * the hide tween ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using TinkerIsland.Game.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopup : BaseBehaviour
    {
        CanvasGroup _canvasGroup;
        /// <summary>
        /// Fetched from this object on first use and cached.
        /// </summary>
        CanvasGroup canvasGroup
        {
            get
            {
                if (_canvasGroup == null) _canvasGroup = GetComponent<CanvasGroup>();
                return _canvasGroup;
            }
        }

        [Header("Head")]
        [SerializeField] GameObject popupHead;
        [SerializeField] TextMeshProUGUI popupHeadText;

        [Space]
        [Header("Content References")]
        [SerializeField] GameObject popupContent;
        [SerializeField] ScrollRect popupScrollRect;
        [SerializeField] Image shade;
        [SerializeField] Button buttonOk;
        [SerializeField] TextMeshProUGUI buttonOkText;

        [Header("5 Moves")]
        [SerializeField] Button buttonBuyMoves;
        [SerializeField] TextMeshProUGUI buttonBuyMovesText;
        [SerializeField] TextMeshProUGUI buttonBuyMovesPriceText;
        [SerializeField] Image buttonBuyMovesResource;

        [Header("Bug Bomb")]
        [SerializeField] Button buttonBuyBomb;
        [SerializeField] TextMeshProUGUI buttonBuyBombText;
        [SerializeField] TextMeshProUGUI buttonBuyBombPriceText;
        [SerializeField] Image buttonBuyBombResource;

        GameGarden garden;
        /// <summary>
        /// Description whose content list AddContentInternal walks; kept so later pages can resume
        /// from an index.
        /// </summary>
        GardenPop content;
        /// <summary>
        /// Action the OK button runs instead of Hide. Every AddContent(int) resets it, so only
        /// entries on the current page can set it.
        /// </summary>
        UnityAction callback;
        /// <summary>
        /// Run once when the hide tween completes, then cleared.
        /// </summary>
        UnityAction callbackClose;
        /// <summary>
        /// Passed to "reward" rows, which show it when it is a GameObject.
        /// </summary>
        object data;

        /// <summary>
        /// Pooled rows in the scroll content. ClearItems hands each one back through Destroy.
        /// </summary>
        List<Poolable> items = new List<Poolable>();

        /// <summary>
        /// Set while the hide tween runs, so repeated Hide calls don't restart it; Show clears it.
        /// </summary>
        bool isHiding;

        /// <summary>
        /// Starts hidden with a transparent, inactive shade and no callbacks; Show makes it
        /// visible.
        /// </summary>
        public void Init(GameGarden garden)
        {
            this.garden = garden;

            gameObject.SetActive(false);

            shade.color = Color.clear;
            shade.gameObject.SetActive(false);

            callback = null;
            callbackClose = null;
        }

        void ClearItems()
        {
            foreach (Poolable item in items) item.Destroy();
            items.Clear();
        }

        Poolable AddPrefab(string prefab)
        {
            // Rows are parented to the scroll content, so the layout shows them in the order they
            // were added.
            Poolable prefabInstance = Pooler.Spawn<Poolable>(prefab, popupScrollRect.content);
            items.Add(prefabInstance);

            return prefabInstance;
        }

        public bool HasContent
        {
            get { return items.Count > 0; }
        }

        public void AddContent(GardenPop pop, object data, UnityAction callback)
        {
            // Data and description are stored before the walk, because "reward" entries read data
            // while it runs.
            this.data = data;
            callbackClose = callback;
            content = pop;

            AddContent(0);
        }

        /// <summary>
        /// Resets the page: interactable again, only the plain OK footer button, no head. Without
        /// the reset, buttons and callbacks from the last page would remain.
        /// </summary>
        public void AddContent(int index = 0)
        {
            canvasGroup.interactable = true;

            callback = null;

            ClearItems();

            buttonOk.gameObject.SetActive(true);
            buttonBuyMoves.gameObject.SetActive(false);
            buttonBuyBomb.gameObject.SetActive(false);

            popupHead.gameObject.SetActive(false);

            AddContentInternal(index);
        }

        /// <summary>
        /// Each entry type adds rows or sets up the head and footer. The walk ends at the end of
        /// the list or at the first page break.
        /// </summary>
        void AddContentInternal(int index = 0)
        {
            // An exception from any entry ends the walk. Rows added before it stay, and the layout
            // rebuild below still runs.
            try {
            for (int i = index; i < content.content.Count; i++)
            {
                GardenPopContent item = content.content[i];

                switch (item.type)
                {
                    case "score":
                        {
                            GardenPopupScore prefabInstance = AddPrefab("GardenPopupScore").GetComponent<GardenPopupScore>();
                            prefabInstance.Init(garden);
                        }
                        break;

                    case "recipes":
                        {
                            for (int ii = 0; ii < garden.chains.Length; ii++)
                            {
                                // Strictly less than: a chain with unlock level 3 is listed only
                                // from level 4 on. Each listed chain gets a text row built from
                                // item.Text and its name, then its tile icons.
                                if (garden.chains[ii].addition.unlockLevel < garden.model.level.level)
                                {
                                    {
                                        GardenPopupText prefabInstance = AddPrefab("GardenPopupText").GetComponent<GardenPopupText>();
                                        prefabInstance.Init(string.Format(item.Text, garden.chains[ii].Name));
                                    }
                                    {
                                        GardenPopupTileIcons prefabInstance = AddPrefab("GardenPopupTileIcons").GetComponent<GardenPopupTileIcons>();
                                        prefabInstance.Init(garden, garden.chains[ii]);
                                    }
                                }
                            }
                        }
                        break;

                    case "levelstart":
                        {
                            popupHead.gameObject.SetActive(true);
                            // Heading pairs localized text with the current level number. Two
                            // level-start blocks follow, goals first and then reward.
                            popupHeadText.text = string.Format("{0} {1}", Localization.Get(536), garden.model.level.level);

                            {
                                //Goals
                                GardenPopupLevelStart prefabInstance = AddPrefab("GardenPopupLevelStart").GetComponent<GardenPopupLevelStart>();
                                prefabInstance.Init(garden).AddGoals();
                            }

                            {
                                //Rewards
                                GardenPopupLevelStart prefabInstance = AddPrefab("GardenPopupLevelStart").GetComponent<GardenPopupLevelStart>();
                                prefabInstance.Init(garden).AddReward();
                            }
                        }
                        break;

                    case "reward":
                        {
                            GardenPopupReward prefabInstance = AddPrefab("GardenPopupReward").GetComponent<GardenPopupReward>();
                            prefabInstance.Init(garden, data);

                            buttonOkText.text = item.Text;

                            // OK plays the reward's fly-out animation and hides the popup once it
                            // finishes. The rows are not cleared first.
                            callback = () =>
                            {
                                AudioController.Play("button_click");
                                prefabInstance.Animate(Hide);
                            };
                        }
                        break;

                    case "title":
                        {
                            popupHead.gameObject.SetActive(true);
                            popupHeadText.text = item.Text;
                        }
                        break;

                    case "text":
                        {
                            GardenPopupText prefabInstance = AddPrefab("GardenPopupText").GetComponent<GardenPopupText>();
                            prefabInstance.Init(item.Text);
                        }
                        break;

                    case "chainAnimate":
                        {
                            // item.Text is upper-cased and parsed as a GardenAdditionType. A name
                            // that doesn't parse throws, which ends the walk. If no chain is found
                            // for it, nothing is added.
                            GardenChain chain = garden.GetChain((GardenAdditionType)Enum.Parse(typeof(GardenAdditionType), item.Text.ToUpper()));
                            if (chain != null)
                            {
                                GardenPopupTileIcon prefabInstance = AddPrefab("GardenPopupTileIcon").GetComponent<GardenPopupTileIcon>();
                                prefabInstance.Init(chain);
                            }
                        }
                        break;

                    case "chain":
                        {
                            GardenChain chain = garden.GetChain((GardenAdditionType)Enum.Parse(typeof(GardenAdditionType), item.Text.ToUpper()));
                            if (chain != null)
                            {
                                GardenPopupTileIcons prefabInstance = AddPrefab("GardenPopupTileIcons").GetComponent<GardenPopupTileIcons>();
                                prefabInstance.Init(garden, chain);
                            }
                        }
                        break;

                    case "image":
                        {
                            GardenPopupImage prefabInstance = AddPrefab("GardenPopupImage").GetComponent<GardenPopupImage>();
                            // item.value "half" halves the image's preferred size, as shown in
                            // GardenPopupImage.
                            prefabInstance.Init(item.Text, item.background, item.value);
                        }
                        break;

                    case "buttonOk":
                        {
                            GardenPopupButton prefabInstance = AddPrefab("GardenPopupButton").GetComponent<GardenPopupButton>();
                            // In-content button that hides the popup; the footer OK button is
                            // separate.
                            prefabInstance.Init(garden, item.Text, Hide);
                        }
                        break;

                    case "buttonBuyBomb":
                    case "buttonBuyMoves":
                    // Page break. The footer is set up for this page, and OK is bound to continue
                    // the walk from the next entry.
                    case "page":
                        {
                            if (item.type == "buttonBuyMoves")
                            {
                                buttonOk.gameObject.SetActive(false);
                                buttonBuyMoves.gameObject.SetActive(true);

                                UpdateButtonMovesContent();
                            }
                            else if (item.type == "buttonBuyBomb")
                            {
                                buttonOk.gameObject.SetActive(false);
                                buttonBuyBomb.gameObject.SetActive(true);

                                UpdateButtonBombContent();
                            }
                            else
                            {
                                buttonOkText.text = item.Text;
                            }

                            popupScrollRect.verticalNormalizedPosition = 1f;

                            // The closure captures a copy. With entries [text, page, text], the
                            // first view shows the first text, and OK calls AddContent(2), which
                            // clears it and shows the last text.
                            int pageindex = i + 1;
                            callback = () => { AddContent(pageindex); };

                            // The layout is rebuilt right away, so the content size is known
                            // before the scroll is set to the top.
                            LayoutRebuilder.ForceRebuildLayoutImmediate(popupScrollRect.content);
                            LayoutRebuilder.MarkLayoutForRebuild(popupHeadText.rectTransform);
                            LayoutRebuilder.MarkLayoutForRebuild(popupScrollRect.content);

                            popupScrollRect.verticalNormalizedPosition = 1f;
                        }

                        // Return, not break: later entries belong to the next page, and the
                        // trailing layout marks below are skipped.
                        return;

                    case "button":
                        {
                            buttonOkText.text = item.Text;
                            buttonOk.gameObject.SetActive(true);
                            buttonBuyMoves.gameObject.SetActive(false);
                        }

                        break;

                    case "buttonStory":
                        {
                            buttonOkText.text = item.Text;
                            buttonOk.gameObject.SetActive(true);
                            buttonBuyMoves.gameObject.SetActive(false);

                            // Copied into a local, so the closure keeps this entry's value.
                            string trigger = item.value;
                            callback = () => 
                            {
                                garden.TriggerStory(trigger);
                                Hide();
                            };
                        }

                        break;
                }
            }
            } catch 
            {
            }

            LayoutRebuilder.MarkLayoutForRebuild(popupScrollRect.content);
            LayoutRebuilder.MarkLayoutForRebuild(popupHeadText.rectTransform);
            LayoutRebuilder.MarkLayoutForRebuild(popupScrollRect.content);

            // 1 is the top of the scroll view.
            popupScrollRect.verticalNormalizedPosition = 1f;
        }

        void UpdateButtonMovesContent()
        {
            if (garden == null || garden.model == null) return;
            // The price icon shows only when the player has no free uses. With specialFiveMoves 2
            // the price reads "2x"; with 0 it shows the GARDEN_MOVES_COST setting.
            buttonBuyMovesResource.gameObject.SetActive(garden.model.specialFiveMoves == 0);
            if (garden.model.specialFiveMoves > 0)
            {
                buttonBuyMovesPriceText.text = string.Format("{0}x", garden.model.specialFiveMoves);
                buttonBuyMovesText.text = Localization.Get(714);
            }
            else
            {
                buttonBuyMovesPriceText.text = GlobalSettings.GetValue(GlobalSettings.Category.GARDEN_MOVES_COST).ToString();
                buttonBuyMovesText.text = Localization.Get(540);
            }
        }

        void UpdateButtonBombContent()
        {
            if (garden == null || garden.model == null) return;
            // Same rule as the moves button, using specialBombCount and GARDEN_BOMB_COST.
            buttonBuyBombResource.gameObject.SetActive(garden.model.specialBombCount == 0);
            if (garden.model.specialBombCount > 0)
            {
                buttonBuyBombPriceText.text = string.Format("{0}x", garden.model.specialBombCount);
            }
            else
            {
                buttonBuyBombPriceText.text = GlobalSettings.GetValue(GlobalSettings.Category.GARDEN_BOMB_COST).ToString();
            }
        }

        /// <summary>
        /// Lets a caller stop the close callback from running when the current popup hides.
        /// </summary>
        public void ClearCloseCallback()
        {
            callbackClose = null;
        }

        public void OnBuyBombClick()
        {
            if (garden != null) garden.SpecialBuyShovelEnd();
        }

        public void OnBuyMovesClick()
        {
            if (garden != null) garden.SpecialBuyMovesEnd();
        }

        /// <summary>
        /// Without a page or entry callback, OK just hides the popup.
        /// </summary>
        public void OnOkClick()
        {
            AudioController.Play("button_click");

            if (callback != null)
            {
                callback();
            }
            else
            {
                Hide();
            }
        }

        public void OnCloseClick()
        {
            AudioController.Play("button_click");

            Hide();
        }

        /// <summary>
        /// Kills any running fade first, so a pending HideShade can't deactivate the shade after it
        /// fades to 0.7.
        /// </summary>
        public void ShowShade()
        {
            shade.gameObject.SetActive(true);

            shade.DOKill();
            shade.DOFade(0.7f, 0.2f);
        }

        public void HideShade()
        {
            shade.DOKill();
            // The shade is deactivated only after the fade reaches zero.
            shade.DOFade(0f, 0.2f).OnComplete(() =>
            {
                shade.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// The panel jumps to x 300 and, after 0.3 s, slides to 0 over 0.5 s. Killing earlier
        /// tweens and clearing isHiding cancels a hide that is still running.
        /// </summary>
        public void Show()
        {
            ShowShade();

            gameObject.SetActive(true);

            rectTransform.DOKill();
            isHiding = false;
            rectTransform.anchoredPosition = new Vector2(300f, 0f);
            rectTransform.DOAnchorPosX(0f, 0.5f)
                .SetEase(Ease.OutBack)
                .OnComplete(OnShowEnd)
                .SetDelay(0.3f)
            ;
        }

        void OnShowEnd()
        {
        }

        /// <summary>
        /// Slides to x -300 over 0.5 s. Cleanup waits for the tween to complete.
        /// </summary>
        public void Hide()
        {
            if (isHiding) return;
            isHiding = true;

            StopAllCoroutines();

            rectTransform.DOKill();
            rectTransform.DOAnchorPosX(-300f, 0.5f)
                .SetEase(Ease.InBack)
                .OnComplete(OnHideEnd)
            ;
        }

        /// <summary>
        /// Clears rows, fades the shade and deactivates the panel before the close callback runs.
        /// </summary>
        void OnHideEnd()
        {
            isHiding = false;

            HideShade();

            ClearItems();

            gameObject.SetActive(false);

            LayoutRebuilder.MarkLayoutForRebuild(popupScrollRect.content);
            LayoutRebuilder.MarkLayoutForRebuild(popupHeadText.rectTransform);
            LayoutRebuilder.MarkLayoutForRebuild(popupScrollRect.content);

            if (callbackClose != null)
            {
                // Cleared before invoking, so a close callback that opens new content and sets a
                // new close callback keeps it.
                UnityAction callbackPopupClose = callbackClose;
                callbackClose = null;
                callbackPopupClose();
            }
        }

        /// <summary>
        /// Returns rows to the pool, kills tweens and drops references. The object's active state
        /// is left as it is.
        /// </summary>
        public void Destroy()
        {
            StopAllCoroutines();

            ClearItems();

            shade.DOKill();

            callbackClose = null;
            content = null;
            callback = null;

            rectTransform.DOKill();

            garden = null;
        }
    }
}
