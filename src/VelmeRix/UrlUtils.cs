/*
 * Loads a list of URLs from url.ini in the active scheme folder and completes typed input to the
 * first listed URL that starts with it.
 */
namespace VelmeRix;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class UrlUtils
{
	private static List<string> _urls;
	public static void Init()
	{
		try {
			var urlFile = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, "url.ini");
			if (File.Exists(urlFile)) {
				_urls = File.ReadAllLines(urlFile).ToList();
			}
		}
		catch (Exception) {
		}
	}

	public static string IsUrl(string check)
	{
		if (_urls == null || _urls.Count == 0) {
			return string.Empty;
		}

		if (!check.Contains(".")) {
			return string.Empty;
		}

		foreach (var url in _urls)
		{
			if (url.StartsWith(check) || url.Replace("www.", "").StartsWith(check))
			{
				return url;
			}
		}

		return string.Empty;
	}
}
