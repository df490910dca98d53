/*
 * A scene singleton that maps each ColorType to its serialized ColorTemplate in Awake and answers
 * static lookups from that map.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DriftwoodIsland{
	public class ColorTemplates : MonoBehaviour {
		private static ColorTemplates instance;

		[SerializeField]
		private List<ColorTemplate> list;

		private Dictionary<ColorType, ColorTemplate> typeToTemplate = new Dictionary<ColorType, ColorTemplate>();

		private void Awake (){

			instance = this;

			foreach (ColorTemplate item in list) {

				// Unlike ChoiceTemplates, a repeated type throws and stops the rest of the
				// indexing.
				if (typeToTemplate.ContainsKey(item.type) == false) {
					typeToTemplate.Add(item.type, item);
				} else {
					throw new System.Exception("Template of the same ColorTemplate.type already exists");
				}
			}
		}

		public static ColorTemplate GetTemplate(ColorType type){

			ColorTemplate template;

			// A missing type leaves template at its default value, and that value is returned.
			instance.typeToTemplate.TryGetValue( type, out template );

			return template;
		}
	}
}
