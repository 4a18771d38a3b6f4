/*
 * Implements IHelpshiftSdk by passing each call's arguments on to a call on the HelpshiftSdk
 * singleton. The constructor fetches that singleton and installs it, so the adapter is ready to
 * use as soon as it is built. HelpshiftInstaller binds it as a single, so the app makes one
 * adapter and one default install.
 */
using System.Collections.Generic;
using Helpshift;

namespace HelpshiftUtils {
    public class HelpshiftAdapter : IHelpshiftSdk {
        /// <summary>
        /// The SDK singleton fetched once in the constructor; each later method goes through this
        /// reference.
        /// </summary>
        private readonly HelpshiftSdk _helpshiftSdk;

        /// <summary>
        /// Calls the parameterless install right away, so any method can be used as soon as the
        /// adapter is built.
        /// </summary>
        public HelpshiftAdapter() {
            _helpshiftSdk = HelpshiftSdk.getInstance();
            _helpshiftSdk.install();
        }

        public void clearBreadCrumbs() {
            _helpshiftSdk.clearBreadCrumbs();
        }

        /// <summary>
        /// Runs the parameterless install again; the constructor has already made this call once.
        /// </summary>
        public void install() {
            _helpshiftSdk.install();
        }

        /// <summary>
        /// An install with explicit credentials after construction is a second install call; the
        /// constructor has already made the default one.
        /// </summary>
        public void install(string apiKey, string domainName, string appId) {
            _helpshiftSdk.install(apiKey, domainName, appId);
        }

        /// <summary>
        /// Same as the three-argument install, with the config dictionary passed on to the SDK.
        /// </summary>
        public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config) {
            _helpshiftSdk.install(apiKey, domainName, appId, config);
        }

        /// <summary>
        /// BreadCrumbPage calls this each time a page is enabled.
        /// </summary>
        public void leaveBreadCrumb(string breadCrumb) {
            _helpshiftSdk.leaveBreadCrumb(breadCrumb);
        }

        /// <summary>
        /// HelpshiftCoversationButton uses this overload when its button is clicked.
        /// </summary>
        public void showConversation() {
            _helpshiftSdk.showConversation();
        }

        public void showConversation(Dictionary<string, object> configMap) {
            _helpshiftSdk.showConversation(configMap);
        }

        public void showConversationWithMeta(Dictionary<string, object> configMap) {
            _helpshiftSdk.showConversation(configMap);
        }

        /// <summary>
        /// Title and flows array are passed on as they stand.
        /// </summary>
        public void showDynamicForm(string title, Dictionary<string, object>[] flows) {
            _helpshiftSdk.showDynamicForm(title, flows);
        }

        /// <summary>
        /// HelpshiftFaqButton calls this in its Faq mode; its Section and SingleFAQ modes use the
        /// one-argument showFAQSection and showSingleFAQ.
        /// </summary>
        public void showFAQs() {
            _helpshiftSdk.showFAQs();
        }

        public void showFAQs(Dictionary<string, object> configMap) {
            _helpshiftSdk.showFAQs(configMap);
        }

        public void showFAQSection(string sectionPublishId) {
            _helpshiftSdk.showFAQSection(sectionPublishId);
        }

        public void showFAQSection(string sectionPublishId, Dictionary<string, object> configMap) {
            _helpshiftSdk.showFAQSection(sectionPublishId, configMap);
        }

        public void showFAQSectionWithMeta(string sectionPublishId, Dictionary<string, object> configMap) {
            _helpshiftSdk.showFAQSectionWithMeta(sectionPublishId, configMap);
        }

        public void showFAQsWithMeta(Dictionary<string, object> configMap) {
            _helpshiftSdk.showFAQsWithMeta(configMap);
        }

        public void showSingleFAQ(string questionPublishId) {
            _helpshiftSdk.showSingleFAQ(questionPublishId);
        }

        public void showSingleFAQ(string questionPublishId, Dictionary<string, object> configMap) {
            _helpshiftSdk.showSingleFAQ(questionPublishId, configMap);
        }

        public void showSingleFAQWithMeta(string questionPublishId, Dictionary<string, object> configMap) {
            _helpshiftSdk.showSingleFAQWithMeta(questionPublishId, configMap);
        }

        public void updateMetaData(Dictionary<string, object> metaData) {
            _helpshiftSdk.updateMetaData(metaData);
        }
    }
}
