/*
 * Walks the player through an ordered list of tutorial step prefabs and keeps the reached step in
 * the shared tutorial data. Process is called repeatedly. It skips steps whose Check already
 * passes and shows the first unmet one. It ends the tutorial when the list runs out or when the
 * explore_ridge checkpoint's Discover amount is full. Other game code asks the Can methods whether
 * an action is allowed during the active step.
 */
using System.Collections.Generic;
using DriftwoodIsland;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Tutorial {
  public class TutorialView : MonoBehaviour {

    private Explore checkpoint;

    [Header("Skip Button")]
    public Button skipButton;

    /// <summary>
    /// Counts Cancel calls, so the fourth call (count 4 &gt; 3) ends the tutorial; force ends it at
    /// once.
    /// </summary>
    private int tapCount;
    [Header("Settings")]
    [SerializeField]
    private List<TutorialPart> list;
    [SerializeField]
    private TutorialPart current;

    public UnityEvent OnTutorialUpdate = new UnityEvent();

    public void Cancel(bool force = false) {
      tapCount++;
      if ( tapCount > 3 || force ) {
        EndTutorial();
      }
    }
      
    /// <summary>
    /// Static, so the permissions check runs at most once while this class stays loaded, whether
    /// the tutorial was disabled or has just ended.
    /// </summary>
    private static bool permissionNotShown = true;

    public void Process() {
                       
      if ( !Collection.Tutorial.Enabled ) {
        if(permissionNotShown) {
          PermissionsView.instance.Check();
          permissionNotShown = false;
        }
        return;
      }

      // The checkpoint is looked up once the game is ready and is then cached.
      if ( Game.IsReady && checkpoint == null ) {
        checkpoint = Collection.GetObject<Explore>("explore_ridge");
      }

      if ( checkpoint != null && checkpoint.Discover.Amount.IsFull() ) {
        EndTutorial();
        return;
      }

      if ( Collection.Tutorial.Index < 0 ) {
        Collection.Tutorial.Index = 0;
      }

      if ( Collection.Tutorial.Index >= list.Count ) {
        EndTutorial();
        return;
      }

      // Runs one past the end so that passing every remaining step reaches the index == list.Count
      // branch and ends the tutorial.
      for ( int index = Collection.Tutorial.Index; index <= list.Count; index++ ) {
        
        if ( index == list.Count ) {
          EndTutorial();
          return;
        }

        // A part left over from another index is destroyed. The fresh copy is made inactive and
        // parented without keeping world position, so it takes this view's layout.
        if ( current != null && current.tutorialListId != index ) {
          current.gameObject.SetActive(false);
          Object.Destroy(current.gameObject);
          current = null;
        }

        if ( current == null ) {
          current = Object.Instantiate(list[index].gameObject).GetComponent<TutorialPart>();
          current.tutorialListId = index;
          current.transform.SetParent(transform, false);
          current.gameObject.SetActive(false);
        }

        skipButton.gameObject.SetActive(true);
        // Check true means the step is already satisfied. A shown step is closed, reported and
        // destroyed. One never shown is left for the next pass to replace, and the loop moves on.
        if ( current.Check() ) {
          if ( current.gameObject.activeSelf ) {
            current.gameObject.SetActive(false);
            current.End();
            OnTutorialUpdate.Invoke();
            current.SendAnalytics();
            Destroy(current.gameObject);
            current = null;
          }
          continue;
        } 
        else {
          // For the first unmet step, the index is saved and the part is activated and begun only
          // once, so repeated Process calls don't restart it.
          Collection.Tutorial.Index = index;
          if ( !current.gameObject.activeSelf ) {
            current.gameObject.SetActive(true);
            current.Begin();
            OnTutorialUpdate.Invoke();
          }
          break;
        }
      }
    }

    void EndTutorial() {
      
      if(permissionNotShown) {
        PermissionsView.instance.Check();
        permissionNotShown = false;
      }
      
      if ( current != null ) {
        current.End();
        current.gameObject.SetActive(false);
        Object.Destroy(current.gameObject);
        current = null;
      }
      // The index is pushed past the list and Enabled is cleared, so later Process calls return at
      // the disabled check.
      Collection.Tutorial.Index = 1000;
      Collection.Tutorial.Enabled = false;

      if ( !Game.ExploreView.UseEmpty ) {
        Game.ExploreView.UseEmpty = true;
      }

      if ( !Game.ForageView.UseEmpty ) {
        Game.ForageView.UseEmpty = true;
      }

      if ( !Game.BuildView.UseEmpty ) {
        Game.BuildView.UseEmpty = true;
      }

      if ( !Game.LaborView.UseEmpty ) {
        Game.LaborView.UseEmpty = true;
      }

      skipButton.gameObject.SetActive(false);

      OnTutorialUpdate.Invoke();
    }

    public bool MustSelectInGroup(string GROUP) {
      if ( current == null ) return false;
      return current.MustSelectInGroup(GROUP);
    }

    /// <summary>
    /// With no active step every action is allowed; only MustSelectInGroup defaults to false.
    /// </summary>
    public bool CanSelect(string ID) {
      if ( current == null ) return true;
      return current.CanSelect(ID);
    }

    public bool CanUse(string ID) {
      if ( current == null ) return true;
      return current.CanUse(ID);
    }

    public bool CanOpen(string ID) {
      if ( current == null ) return true;
      return current.CanOpen(ID);
    }

    public bool CanDeploy(Location location, Person person) {
      if ( current == null ) return true;
      return current.CanDeploy(location, person);
    }

    /// <summary>
    /// Returns null whenever the tutorial is disabled, even if a part object still exists.
    /// </summary>
    public TutorialPart Current {
      get {
        if ( !Collection.Tutorial.Enabled ) return null;
        return current;
      }
    }
    
  }
}
