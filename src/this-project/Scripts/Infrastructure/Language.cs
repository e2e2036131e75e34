/// <summary>
/// Thirteen language values, with English at zero and Error last.
/// </summary>
public enum Language
{
	English,
	Spanish,
	French,
	Italian,
	German,
	Catalan,
	Internet,
	Russian,
	Polish,
	Japanese,
	Chinese,
	Korean,
	Error
}
