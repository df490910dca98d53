/*
 * A scene singleton that indexes its serialized ChoiceTemplate list by size and then by type in
 * Awake, and answers static lookups from that index.
 */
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

				Dictionary<ChoiceType, ChoiceTemplate> byType = null;

				if (dict.TryGetValue( item.size, out byType ) == false){
					byType = new Dictionary<ChoiceType, ChoiceTemplate>();
					dict.Add(item.size, byType);
				}

				// When two entries share a size and type, the first one in the list is kept and
				// later ones are ignored without error.
				if(byType.ContainsKey(item.type) == false){
					byType.Add(item.type, item);
				}
			}

		}

		/// <summary>
		/// Returns the default ChoiceTemplate when the size or the type has no entry; it reads
		/// instance, so it works only after this component's Awake has run.
		/// </summary>
		public static ChoiceTemplate GetTemplate(ChoiceType type, ChoiceSize size ){

			ChoiceTemplate template;

			Dictionary<ChoiceType, ChoiceTemplate> byType = null;

			if (instance.dict.TryGetValue( size, out byType ) && byType.TryGetValue( type, out template )){
				return template;
			}

			return default(ChoiceTemplate);
		}
	}
}
