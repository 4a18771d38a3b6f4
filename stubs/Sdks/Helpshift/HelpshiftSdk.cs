// Stand-in for the Helpshift SDK (support chat and FAQs): Helpshift.HelpshiftSdk, the singleton that the project's
// HelpshiftAdapter wraps. The support service is not rebuilt: install keeps the keys, breadcrumbs and meta data are
// kept for the next conversation, and each screen the SDK would open is logged with what it would carry.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private const int MaxBreadCrumbs = 100;

        private static HelpshiftSdk _instance;

        private readonly List<string> _breadCrumbs = new List<string>();
        private Dictionary<string, object> _metaData = new Dictionary<string, object>();
        private bool _installed;
        private string _apiKey;
        private string _domainName;
        private string _appId;

        private HelpshiftSdk()
        {
        }

        public static HelpshiftSdk getInstance()
        {
            return _instance ?? (_instance = new HelpshiftSdk());
        }

        // Without keys the SDK takes them from its config asset; the stand-in has none, so only the call is noted.
        public void install()
        {
            _installed = true;
            Debug.Log("[Helpshift] install (keys from the SDK config)");
        }

        public void install(string apiKey, string domainName, string appId)
        {
            install(apiKey, domainName, appId, null);
        }

        public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config)
        {
            _apiKey = apiKey;
            _domainName = domainName;
            _appId = appId;
            _installed = true;
            Debug.LogFormat("[Helpshift] install key={0} domain={1} app={2}{3}", _apiKey, _domainName, _appId, Describe(config));
        }

        public void leaveBreadCrumb(string breadCrumb)
        {
            if (string.IsNullOrEmpty(breadCrumb))
            {
                return;
            }
            _breadCrumbs.Add(breadCrumb);
            if (_breadCrumbs.Count > MaxBreadCrumbs)
            {
                _breadCrumbs.RemoveAt(0);
            }
            Debug.LogFormat("[Helpshift] breadcrumb '{0}'", breadCrumb);
        }

        public void clearBreadCrumbs()
        {
            _breadCrumbs.Clear();
            Debug.Log("[Helpshift] breadcrumbs cleared");
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
            _metaData = metaData != null ? new Dictionary<string, object>(metaData) : new Dictionary<string, object>();
            Debug.LogFormat("[Helpshift] meta data{0}", Describe(_metaData));
        }

        public void showConversation()
        {
            Show("conversation", null, null);
        }

        public void showConversation(Dictionary<string, object> configMap)
        {
            Show("conversation", null, configMap);
        }

        public void showDynamicForm(string title, Dictionary<string, object>[] flows)
        {
            Show("dynamic form '" + title + "' with " + (flows != null ? flows.Length : 0) + " flows", null, null);
        }

        public void showFAQs()
        {
            Show("FAQs", null, null);
        }

        public void showFAQs(Dictionary<string, object> configMap)
        {
            Show("FAQs", null, configMap);
        }

        public void showFAQsWithMeta(Dictionary<string, object> configMap)
        {
            Show("FAQs", null, configMap);
        }

        public void showFAQSection(string sectionPublishId)
        {
            Show("FAQ section", sectionPublishId, null);
        }

        public void showFAQSection(string sectionPublishId, Dictionary<string, object> configMap)
        {
            Show("FAQ section", sectionPublishId, configMap);
        }

        public void showFAQSectionWithMeta(string sectionPublishId, Dictionary<string, object> configMap)
        {
            Show("FAQ section", sectionPublishId, configMap);
        }

        public void showSingleFAQ(string questionPublishId)
        {
            Show("FAQ", questionPublishId, null);
        }

        public void showSingleFAQ(string questionPublishId, Dictionary<string, object> configMap)
        {
            Show("FAQ", questionPublishId, configMap);
        }

        public void showSingleFAQWithMeta(string questionPublishId, Dictionary<string, object> configMap)
        {
            Show("FAQ", questionPublishId, configMap);
        }

        private void Show(string screen, string id, Dictionary<string, object> config)
        {
            if (!_installed)
            {
                Debug.LogError("[Helpshift] " + screen + " asked for before install");
                return;
            }
            Debug.LogFormat("[Helpshift] show {0}{1}{2}; breadcrumbs [{3}]; meta data{4}", screen, id != null ? " " + id : "",
                Describe(config), string.Join(", ", _breadCrumbs), _metaData.Count > 0 ? Describe(_metaData) : " none");
        }

        private static string Describe(Dictionary<string, object> map)
        {
            if (map == null || map.Count == 0)
            {
                return "";
            }
            return " {" + string.Join(", ", map.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
