using System.Xml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	/// <summary>
	/// Plays a story's fight round by round: attack until the enemy or the party is out of energy, then
	/// the story goes on with the win or the lose story; escape ends the story. Fighters left without
	/// energy go to rehab.
	/// </summary>
	public class FightView : DialogView
	{
		public static FightView instance;

		[SerializeField] private TextMeshProUGUI enemyText;
		[SerializeField] private TextMeshProUGUI peopleText;
		[SerializeField] private TextMeshProUGUI attackText;
		[SerializeField] private TextMeshProUGUI escapeText;
		[SerializeField] private Button attackButton;
		[SerializeField] private Button escapeButton;

		private Fight fight;

		protected override void Awake()
		{
			base.Awake();
			instance = this;
			attackButton.onClick.AddListener(OnAttack);
			escapeButton.onClick.AddListener(OnEscape);
		}

		public void StartFight(Fight data)
		{
			fight = data;
			fight.Start();
			attackText.text = fight.attack.look.RefinedText;
			escapeText.text = fight.escape.look.RefinedText;
			Refresh();
			Show();
		}

		public void OnAttack()
		{
			if (fight == null) return;

			AudioController.Play("button_click");
			FightState state = fight.Attack();
			Refresh();

			if (state.fightPeopleWin) Finish(false, true, fight.win);
			else if (state.fightEnemyWin) Finish(false, false, fight.lose);
		}

		public void OnEscape()
		{
			if (fight == null) return;

			AudioController.Play("button_click");
			StoryChoice escape = fight.escape;
			Finish(true, false, null);
			escape.Select();
		}

		/// <summary> Closes the fight of an interrupted story without going on with it. </summary>
		public void Interupt(StoryBook book)
		{
			if (fight == null || book == null || book.reader == null || fight.storyReader != book.reader) return;

			fight = null;
			Hide();
		}

		protected override void OnNavigation(GameObject view)
		{
			if (view == gameObject && fight != null)
			{
				Game.Navigation.Blocked();
				return;
			}
			base.OnNavigation(view);
		}

		private void Finish(bool escape, bool win, XmlNode next)
		{
			Fight ended = fight;
			fight = null;
			ended.SendEvent(escape, win);
			Hide();

			foreach (Person person in ended.people)
			{
				RehabManager.CheckDeath(person);
			}
			Game.PeopleView.Refresh();

			if (escape) return;
			ended.storyReader.Save(next);
			ended.storyReader.Read(next);
		}

		public override void Refresh()
		{
			if (fight == null) return;
			string enemy = fight.enemy.person != null ? Title(fight.enemy.person.DescriptionInfo) : string.Empty;
			enemyText.text = string.Format("{0} {1}/{2}", enemy, Mathf.CeilToInt(fight.enemy.energy.Current), Mathf.CeilToInt(fight.enemy.energy.Max));

			float energy = 0f, max = 0f;
			foreach (Person person in fight.people)
			{
				energy += person.Energy.Current;
				max += person.Energy.Max;
			}
			peopleText.text = string.Format("{0}/{1}", Mathf.CeilToInt(energy), Mathf.CeilToInt(max));
		}
	}
}
