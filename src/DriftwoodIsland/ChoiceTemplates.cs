using UnityEngine;
using System.Collections.Generic;

namespace DriftwoodIsland{
	public class ChoiceTemplates : MonoBehaviour {
		private static ChoiceTemplates instance;
		
		[SerializeField]
		private List<ChoiceTemplate> list;

		private Dictionary<ChoiceSize, Dictionary<ChoiceType, ChoiceTemplate>> dict = new Dictionary<ChoiceSize, Dictionary<ChoiceType, ChoiceTemplate>>();
		private void Awake(){

			instance = this;


			foreach( ChoiceTemplate item in list ){

				Dictionary<ChoiceType, ChoiceTemplate> temp = null;

				if (dict.TryGetValue( item.size, out temp ) == false){
					temp = new Dictionary<ChoiceType, ChoiceTemplate>();
					dict.Add(item.size, temp);
				}

				if(temp.ContainsKey(item.type) == false){
					temp.Add(item.type, item);
				}
			}

		}

		public static ChoiceTemplate GetTemplate(ChoiceType type, ChoiceSize size ){

			ChoiceTemplate template;

			Dictionary<ChoiceType, ChoiceTemplate> temp = null;

			if (instance.dict.TryGetValue( size, out temp ) && temp.TryGetValue( type, out template )){
				return template;
			}

			return default(ChoiceTemplate);
		}
	}
}
