/*
 * Static registry of spam rules with two cached lists: every rule RuleLoader can find, and the
 * rules selected in SpamConfiguration, rebuilt from their saved type names. Both caches depend on
 * CSConfiguration.CacheKey, so a configuration reload evicts them. It also reads and merges the
 * per-rule settings stored in SpamConfiguration.RuleSettings, which SpamRule.GetConfiguredSettings
 * reaches through GetRuleSettings.
 */
using System;
using System.Collections;

using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Spam
{
	public class SpamRules
	{
		private static readonly string RulesCacheKey = "SpamRules";
		private static readonly object RulesSync = new object();

		private static readonly string SelectedRulesCacheKey = "SelectedSpamRules";
		private static readonly object SelectedRulesSync = new object();

		public SpamRules()
		{
		}

		public static ArrayList SearchForRules()
		{
			ArrayList rules = CSCache.Get(RulesCacheKey) as ArrayList;
			if (rules == null)
			{
				// The cache is read again inside the lock so that concurrent callers load the
				// rules only once.
				lock (RulesSync)
				{
					rules = CSCache.Get(RulesCacheKey) as ArrayList;
					if (rules == null)
					{
						RuleLoader loader = new RuleLoader();
						rules = loader.LoadRules();
					}

					CSCache.Max(RulesCacheKey, rules, new System.Web.Caching.CacheDependency(null, new string[] { CSConfiguration.CacheKey }));
				}
			}

			return rules;
		}

		public static ArrayList GetSelectedRules()
		{
			ArrayList rules = CSCache.Get(SelectedRulesCacheKey) as ArrayList;
			if (rules == null)
			{
				lock (SelectedRulesSync)
				{
					rules = CSCache.Get(SelectedRulesCacheKey) as ArrayList;
					if (rules == null)
					{
						ArrayList list = new ArrayList();

						string[] savedRuleList = SpamConfiguration.Instance().Rules;
						if (savedRuleList != null)
						{
							foreach (string typeName in savedRuleList)
							{
								try
								{
									// Each saved type name is loaded on its own; a name that can't
									// be resolved or instantiated is skipped by the empty catch,
									// so the list can be shorter than the saved one.
									Type type = Type.GetType(typeName);
									SpamRule rule = Activator.CreateInstance(type) as SpamRule;
									list.Add(rule);
								}
								catch{}
							}
						}

						rules = list;
					}

					CSCache.Max(SelectedRulesCacheKey, rules, new System.Web.Caching.CacheDependency(null, new string[] { CSConfiguration.CacheKey }));
				}
			}

			return rules;
		}

		public static SpamRule GetRule(Guid ruleID)
		{
			// Searches all discovered rules, not only the selected ones, and returns null when no
			// rule has that ID.
			ArrayList rules = SearchForRules();
			foreach (SpamRule rule in rules)
			{
				if (rule.RuleID == ruleID)
				{
					return rule;
				}
			}

			return null;
		}

		public static void SaveRules(ArrayList rules)
		{
			SaveRules(rules, SpamConfiguration.Instance(false));
		}

		public static void SaveRules(ArrayList rules, SpamConfiguration config)
		{
			// The cached selection is replaced before the configuration is saved, and the saved
			// type names keep the list's order.
			lock (SelectedRulesSync)
			{
				CSCache.Remove(SelectedRulesCacheKey);

				CSCache.Max(SelectedRulesCacheKey, rules, new System.Web.Caching.CacheDependency(null, new string[] { CSConfiguration.CacheKey }));
			}

			string[] savedRules = new string[rules.Count];
			for(int i = 0; i < rules.Count; i++)
			{
				savedRules[i] = ((SpamRule)rules[i]).TypeName;
			}

			config.Rules = savedRules;
			config.Save();
		}

		public static Hashtable GetRuleSettings(Guid ruleID)
		{
			Hashtable settings = new Hashtable();

			RuleSetting[] ruleSettings = SpamConfiguration.Instance().RuleSettings;
			if (ruleSettings != null)
			{
				foreach (RuleSetting setting in ruleSettings)
				{
					if (setting.RuleID == ruleID)
					{
						// Hashtable.Add throws if two settings for the same rule share a key.
						settings.Add(setting.Key, setting);
					}
				}
			}

			return settings;
		}

		public static void MergeSettings(SpamConfiguration configuration, System.Collections.IList settings)
		{
			ArrayList curSettings = new ArrayList();
			if (configuration.RuleSettings != null)
			{
				foreach(RuleSetting setting in configuration.RuleSettings)
				{
					curSettings.Add(setting);
				}
			}

			foreach(RuleSetting setting in settings)
			{
				bool found = false;

				foreach(RuleSetting curSetting in curSettings)
				{
					// Existing entries are matched on RuleID and Key and updated in place, and
					// unmatched ones are appended, so a key repeated in the incoming list ends
					// with the later value.
					if(curSetting.RuleID == setting.RuleID && curSetting.Key == setting.Key)
					{
						curSetting.Value = setting.Value;
						found = true;
						break;
					}
				}

				if(!found)
				{
					curSettings.Add(setting);
				}
			}

			configuration.RuleSettings = (RuleSetting[])curSettings.ToArray(typeof(RuleSetting));
		}

		public static void ClearRulesCache()
		{
			// Clears only the discovered-rules cache; the selected list stays cached.
			CSCache.Remove(RulesCacheKey);
		}
	}
}
