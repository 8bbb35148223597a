// ReSharper disable once CheckNamespace

using UnityEngine;

/// <summary>
/// Global switch read by build code; false by default.
/// </summary>
static class BuildSettings
{
    public static bool UseBundles = false;
}
