/// <summary>
/// Colour set for highlighted GUI elements (see HighlightColours).
/// </summary>
public enum HighlightType
{
	none,
	highlightRed,
	highlightGreen,
	highlightBlue
}
