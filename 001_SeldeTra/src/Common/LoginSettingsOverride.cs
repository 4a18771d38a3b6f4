using System;
using GalnoRex;

namespace Common
{
	[Serializable]
	public class LoginSettingsOverride : SettingsOverride<LoginController.Settings>
	{
	}
}
