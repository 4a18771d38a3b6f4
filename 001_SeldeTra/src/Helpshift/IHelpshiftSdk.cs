/*
 * Lists the calls a Helpshift support wrapper must offer: setup, breadcrumbs, conversation and FAQ
 * screens, dynamic forms and metadata. Most screen calls come as a bare form and as one taking a
 * string-keyed config dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Helpshift
{
    public interface IHelpshiftSdk
    {
        void clearBreadCrumbs();
        void install();
        /// <summary>
        /// Takes the three setup strings in the order key, domain, app id.
        /// </summary>
        void install(string apiKey, string domainName, string appId);
        void install(string apiKey, string domainName, string appId, Dictionary<string, object> config);
        void leaveBreadCrumb(string breadCrumb);
        void showConversation();
        void showConversation(Dictionary<string, object> configMap);
        /// <summary>
        /// Has the same parameters as the configMap overload of showConversation, so only the
        /// method name selects this variant.
        /// </summary>
        void showConversationWithMeta(Dictionary<string, object> configMap);
        /// <summary>
        /// Takes one dictionary per flow in the array.
        /// </summary>
        void showDynamicForm(string title, Dictionary<string, object>[] flows);
        void showFAQs();
        void showFAQs(Dictionary<string, object> configMap);
        void showFAQSection(string sectionPublishId);
        void showFAQSection(string sectionPublishId, Dictionary<string, object> configMap);
        void showFAQSectionWithMeta(string sectionPublishId, Dictionary<string, object> configMap);
        void showFAQsWithMeta(Dictionary<string, object> configMap);
        void showSingleFAQ(string questionPublishId);
        void showSingleFAQ(string questionPublishId, Dictionary<string, object> configMap);
        void showSingleFAQWithMeta(string questionPublishId, Dictionary<string, object> configMap);
        void updateMetaData(Dictionary<string, object> metaData);
    }
}
