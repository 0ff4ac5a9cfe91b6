// Stand-in for the I2 Localization plug-in: only what the game calls. Its one language source is
// read from Resources/I2Languages (a JSON list of languages and of terms with one text per language).
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private static List<LanguageSource> s_sources = new List<LanguageSource>();

		private const string CurrentLanguage = "English";

		public static List<LanguageSource> Sources
		{
			get { return s_sources; }
		}

		/// <summary>
		/// Loads the language source afresh from Resources.
		/// </summary>
		public static void UpdateSources()
		{
			s_sources.Clear();
			TextAsset asset = Resources.Load<TextAsset>("I2Languages");
			if (asset != null)
			{
				LanguageSource source = JsonConvert.DeserializeObject<LanguageSource>(asset.text);
				source.UpdateDictionary(true);
				s_sources.Add(source);
			}
		}

		/// <summary>
		/// The term's text in the current language, or null when no source has it.
		/// </summary>
		public static string GetTranslation(string term)
		{
			if (s_sources.Count == 0)
			{
				UpdateSources();
			}
			for (int i = 0; i < s_sources.Count; ++i)
			{
				TermData data = s_sources[i].GetTermData(term);
				int index = s_sources[i].GetLanguageIndex(CurrentLanguage);
				if (data != null && index >= 0)
				{
					return data.Languages[index];
				}
			}
			return null;
		}
	}

	public class LanguageSource
	{
		public List<string> Languages = new List<string>();
		public List<TermData> Terms = new List<TermData>();

		private Dictionary<string, TermData> m_dictionary = new Dictionary<string, TermData>();

		public List<string> GetTermsList()
		{
			return Terms.ConvertAll(term => term.Term);
		}

		public int GetLanguageIndex(string language)
		{
			return Languages.IndexOf(language);
		}

		public TermData GetTermData(string term)
		{
			TermData data;
			m_dictionary.TryGetValue(term, out data);
			return data;
		}

		/// <summary>
		/// Rebuilds the term lookup from the term list.
		/// </summary>
		public void UpdateDictionary(bool force)
		{
			m_dictionary.Clear();
			for (int i = 0; i < Terms.Count; ++i)
			{
				m_dictionary[Terms[i].Term] = Terms[i];
			}
		}
	}

	public class TermData
	{
		public string Term;
		public string[] Languages;
	}

	/// <summary>
	/// Shows its term's translation in the Text on its object.
	/// </summary>
	public class Localize : MonoBehaviour
	{
		public string Term;

		public void OnLocalize(bool Force)
		{
			Text text = GetComponent<Text>();
			if (text != null)
			{
				text.text = LocalizationManager.GetTranslation(Term);
			}
		}
	}
}
