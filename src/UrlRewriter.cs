/// <summary>
/// Chooses how server addresses are written: clean paths such as "user/profile/" when the site
/// rewrites them, or "index.php?module=..." queries when it does not.
/// </summary>
public static class UrlRewriter
{
	public const bool USE_CLEAN_URLS = true;
}
