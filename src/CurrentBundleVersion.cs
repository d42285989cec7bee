/*
 * The app's bundle version as a single shared string constant.
 */
using UnityEngine;

public static class CurrentBundleVersion {
    public static readonly string version = "1.1.13";

}
