/// <summary>
/// Three settings-element values that track whether each item was viewed.
/// </summary>
public enum SettingsUnviewedElements
{
	HasViewedInternetLanguage,
	HasViewedNewSongs,
	HasViewedOldSongs
}
