/*
 * Builds achievement descriptions from a JSON array. DeserializeList decodes the text with
 * MiniJSON into an ArrayList of Hashtables and turns each one into a description. Only the id,
 * title and description strings that are present are copied, and missing ones stay empty.
 */
using System.Collections;

namespace Jalsato {
	/// <summary>
	/// Description of an achievement: read from the same JSON list as the achievements.
	/// </summary>
	public class AchievementDescription {

		AchievementDescription() {
			_id = string.Empty;
			_title = string.Empty;
			_description = string.Empty;
		}

		string _id;
		public string id {
			get { return _id; }
		}

		string _title;
		public string title {
			get { return _title; }
		}

		string _description;
		public string description {
			get { return _description; }
		}

		static AchievementDescription ConvertFromHashtable(Hashtable table) {
			AchievementDescription rst = new AchievementDescription();

			if(table.ContainsKey("id")){
				// The cast requires a string value, and a JSON null stores null.
				rst._id = (string)table["id"];
			}
			if(table.ContainsKey("title")){
				rst._title = (string)table["title"];
			}
			if(table.ContainsKey("description")){
				rst._description = (string)table["description"];
			}

			return rst;
		}

		internal static AchievementDescription[] DeserializeList(string json) {
			// Only a JSON array decodes to an ArrayList, and any other input gives null here.
			ArrayList list = MiniJSON.JsonDecode(json) as ArrayList;
			AchievementDescription[] descriptions = new AchievementDescription[list.Count];
			int i = 0;
			foreach (var each in list) {
				descriptions[i] = ConvertFromHashtable((Hashtable)each);
				i++;
			}
			return descriptions;
		}
	}
}
