/*
 * Runs wants when something happens. TriggerWants looks up the wants tied to an id, and
 * TriggerWant checks each one and counts it down. The wants that fired are then handed to
 * Gain.Parse. A want whose CanRemove holds has its triggers removed, either right after its last
 * count or in CleanUpWants.
 */
using System.Collections.Generic;
using DriftwoodIsland.Data;
using System.Linq;
using DriftwoodIsland.Logic;
using UnityEngine;

public class WantManager : MonoBehaviour {
    public static WantManager Instance;

    private void Awake() {
        // The last instance to wake becomes the shared one.
        Instance = this;
    }
    private void Start() {
    }

    public static void CleanUpWants() {
        foreach (KeyValuePair<int, Want> kpv in Collection.CookBook.Wants) {
            if (kpv.Value.CanRemove()) {
                Collection.RemoveTriggers(kpv.Key);
            }
        }
    }

    public void TriggerWants(string id, Base origin = null) {
        List<Want> wants = Collection.GetWantsFromTrigger(id);
        List<TriggeredWant> bag = new List<TriggeredWant>();
        if (wants != null) {
            for (int i = 0; i < wants.Count; i++) {
                CheckInfo info = TriggerWant(wants[i], origin);
                if (info.canTrigger) {
                    bag.Add(new TriggeredWant {
                        want = wants[i],
                        checkInfo = info,
                        origin = origin
                    });
                } 
            }
        }

        // Fired wants are applied in ascending order of their check progress.
        bag = bag.OrderBy(x => x.checkInfo.progress).ToList();
        foreach(TriggeredWant want in bag) { 
            Gain.Parse(want);
        }
    }

    public CheckInfo TriggerWant(Want want, Base origin = null) {
        if (want.CanRemove()) {
            // Finished wants are skipped without running their check and report full progress.
            return new CheckInfo { canTrigger = false, progress = 1 };
        }
        var info = Check.Parse(want.Content, origin);
        if (info.canTrigger) {
            var change = new Change() {
                current = -1,
            };
            // Each successful check lowers the want's amount by one before Gain runs for it.
            want.Amount.Change(change);
        }
        if (want.CanRemove()) {
            // Once this count finishes the want, its triggers are removed straight away.
            Collection.RemoveTriggers(Collection.GetWantId(want));
        }
        return info;
    }
    public void TriggerWants(Base obj, Base origin = null) {
        TriggerWants(obj.Id, origin);
    }
}
