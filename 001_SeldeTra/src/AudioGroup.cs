/// <summary>
/// Names the three channels audio can be sorted into: music, effects, voice.
/// </summary>
public enum AudioGroup {
	Music,
	Sfx,
	Voice
}
