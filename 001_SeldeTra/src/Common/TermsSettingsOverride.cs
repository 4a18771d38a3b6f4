using System;

namespace Common
{
	[Serializable]
	public class TermsSettingsOverride : SettingsOverride<TermsAndPrivacyController.Settings>
	{
	}
}
