/*
 * Implements IHelpshiftSdk with no SDK behind it. Every method only writes one line to the Unity
 * console through Debug.LogFormat and returns, so callers run without effect. Each line starts
 * with "[HELPSHIFT]", a tab and the method name, and at most one argument follows. No state is
 * kept, so calls may come in any order and install is never needed first.
 */
using System.Collections.Generic;
using Helpshift;
using UnityEngine;

/** 
 * Editor mock
 */

namespace HelpshiftUtils {
    public class EditorHelpshiftAdapter : IHelpshiftSdk {
        public void clearBreadCrumbs() {
            Debug.LogFormat("[HELPSHIFT]\tclearBreadCrumbs");
        }

        public void install() {
            Debug.LogFormat("[HELPSHIFT]\tinstall");
        }

        /// <summary>
        /// Of the install arguments, only the API key is logged; the domain name and app id are
        /// dropped.
        /// </summary>
        public void install(string apiKey, string domainName, string appId) {
            Debug.LogFormat("[HELPSHIFT]\tinstall {0}", apiKey);
        }

        /// <summary>
        /// The config dictionary is not read or logged, so a null config is harmless here.
        /// </summary>
        public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config) {
            Debug.LogFormat("[HELPSHIFT]\tinstall {0}", apiKey);
        }

        public void leaveBreadCrumb(string breadCrumb) {
            Debug.LogFormat("[HELPSHIFT]\tleaveBreadCrumb {0}", breadCrumb);
        }

        public void showConversation() {
            Debug.LogFormat("[HELPSHIFT]\tshowConversation");
        }

        /// <summary>
        /// Config maps are never read in this class, so their contents never show in the log; only
        /// the method name does.
        /// </summary>
        public void showConversation(Dictionary<string, object> configMap) {
            Debug.LogFormat("[HELPSHIFT]\tshowConversation");
        }

        public void showConversationWithMeta(Dictionary<string, object> configMap) {
            Debug.LogFormat("[HELPSHIFT]\tshowConversationWithMeta");
        }

        /// <summary>
        /// Only the title is logged; the flows array is ignored, even when null or empty.
        /// </summary>
        public void showDynamicForm(string title, Dictionary<string, object>[] flows) {
            Debug.LogFormat("[HELPSHIFT]\tshowDynamicForm {0}", title);
        }

        public void showFAQs() {
            Debug.LogFormat("[HELPSHIFT]\tshowFAQs");
        }

        public void showFAQs(Dictionary<string, object> configMap) {
            Debug.LogFormat("[HELPSHIFT]\tshowFAQs");
        }

        /// <summary>
        /// The section id is logged as it stands, so an empty id shows as a bare trailing space.
        /// </summary>
        public void showFAQSection(string sectionPublishId) {
            Debug.LogFormat("[HELPSHIFT]\tshowFAQSection {0}", sectionPublishId);
        }

        public void showFAQSection(string sectionPublishId, Dictionary<string, object> configMap) {
            Debug.LogFormat("[HELPSHIFT]\tshowFAQSection {0}", sectionPublishId);
        }

        /// <summary>
        /// Unlike the two showFAQSection overloads, this logs neither the section id nor the
        /// config.
        /// </summary>
        public void showFAQSectionWithMeta(string sectionPublishId, Dictionary<string, object> configMap) {
            Debug.LogFormat("[HELPSHIFT]\tshowFAQSectionWithMeta");
        }

        public void showFAQsWithMeta(Dictionary<string, object> configMap) {
            Debug.LogFormat("[HELPSHIFT]\tshowFAQsWithMeta");
        }

        public void showSingleFAQ(string questionPublishId) {
            Debug.LogFormat("[HELPSHIFT]\tshowSingleFAQ {0}", questionPublishId);
        }

        /// <summary>
        /// Both showSingleFAQ overloads log the question id, and neither logs the config.
        /// </summary>
        public void showSingleFAQ(string questionPublishId, Dictionary<string, object> configMap) {
            Debug.LogFormat("[HELPSHIFT]\tshowSingleFAQ {0}", questionPublishId);
        }

        public void showSingleFAQWithMeta(string questionPublishId, Dictionary<string, object> configMap) {
            Debug.LogFormat("[HELPSHIFT]\tshowSingleFAQWithMeta {0}", questionPublishId);
        }

        /// <summary>
        /// The metadata dictionary is not logged, so nothing shows what would have been sent.
        /// </summary>
        public void updateMetaData(Dictionary<string, object> metaData) {
            Debug.LogFormat("[HELPSHIFT]\tupdateMetaData");
        }
    }
}
