/*
 * Builds a User from the plugin's JSON object. Deserialize returns null when the text does not
 * decode to an object, which includes null text. Otherwise id and grade are copied when present,
 * and a missing grade is left at the enum's zero value.
 */
using System.Collections;

namespace Jalsato {
	/// <summary>
	/// The signed-in user, as the plugin reports it.
	/// </summary>
	public class User {
		/// <summary>
		/// The account grades, lowest first.
		/// </summary>
		public enum UserGrade : int {
			Lite = 1,
			Limited = 2,
			Standard = 3
		}

		User() {
			_id = string.Empty;
		}

		string _id;
		public string id {
			get { return _id; }
		}

		UserGrade _grade;
		public UserGrade grade {
			get { return _grade; }
		}

		static User ConvertFromHashtable(Hashtable table) {
			User rst = new User();

			if(table.ContainsKey("id")){
				rst._id = (string)table["id"];
			}
			if(table.ContainsKey("grade")){
				// MiniJSON decodes numbers as double, so the grade is unboxed as double before the
				// casts: 3.0 becomes Standard.
				rst._grade = (UserGrade)(int)(double)table["grade"];
			}

			return rst;
		}

		internal static User Deserialize(string json) {
			Hashtable dict = MiniJSON.JsonDecode(json) as Hashtable;
			if (dict != null) {
				return ConvertFromHashtable(dict);
			}
			return null;
		}
	}
}
