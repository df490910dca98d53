/*
 * Tutorial step that allows any selection and any deployment, and every panel except people,
 * settings and shop. It ends once the configured person's energy runs out.
 */
using UnityEngine;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using DriftwoodIsland;

namespace DriftwoodIsland.Tutorial {
	public class KillPersonPart : TutorialPart {

		[SerializeField]
		private string id = string.Empty;

		public override bool CanSelect(string ID) {
			return true;
		}

		public override bool CanOpen(string ID) {
			return ID != "people" && ID != "settings" && ID != "shop";
		}

		public override bool CanDeploy(Location location, Person person) {
			return true;
		}

		/// <summary>
		/// A sealed person never ends the step; on empty energy the people and rehab views refresh
		/// before this returns true.
		/// </summary>
		protected override bool CheckEndCondition() {
			var person = Collection.GetObject<Person>(this.id);
			if(person.IsSealed()) return false;
			if(person.Energy.IsEmpty()) {
				Game.PeopleView.Refresh();
				Game.RehabView.Refresh();
				return true;
			}
			return false;
		}
	}
}
