/*
 * Clears the content cache and the disk cache, then logs the user out, all as a single settings
 * action.
 */
using GalnoRex;
using GalnoRex.Content;
using Zenject;
using CalvaVan.Utils;

public class SettingsController
{

	private readonly ContentManager _contentManager;
	private readonly LoginController _loginController;
	private readonly DiskCache _diskCache;

	[Inject]
	public SettingsController(ContentManager contentManager, LoginController loginController, DiskCache diskCache)
	{
		_contentManager = contentManager;
		_loginController = loginController;
		_diskCache = diskCache;
	}

	/// <summary>
	/// Both caches are cleared before Logout runs.
	/// </summary>
	public void ClearCaches()
	{
		_contentManager.ClearContentCache();
		_diskCache.ClearDiskCache();
		_loginController.Logout();
	}
}
