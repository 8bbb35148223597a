/*
 * Exposes a fixed bundle version string, assigned once by the static constructor.
 */
using System;

public static class CurrentBundleVersion
{
	public static readonly string Version;

	static CurrentBundleVersion()
	{
		CurrentBundleVersion.Version = "1.14.41";
	}
}
