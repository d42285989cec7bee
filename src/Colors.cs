/*
 * Shared color palettes looked up by integer index; an index past the end of an array throws
 * IndexOutOfRangeException.
 */
using UnityEngine;
using ELDETEC;

public static class Colors
{
    /// <summary>
    /// Four entries, indexed by the int cast of a building's blockType, as DictionaryItemController
    /// does for its background.
    /// </summary>
    public static readonly Color[] blockType = new Color[]
            {
                Utils.GetRgbColor(0xf9bbb9ff),
                Utils.GetRgbColor(0xfff065ff),
                Utils.GetRgbColor(0xc1eb6bff),
                Utils.GetRgbColor(0x6cd3e6ff)
            };

    public static readonly Color[] outline = new Color[]
    {
                Utils.GetRgbColor(0xe95b5dff),
                Utils.GetRgbColor(0xfd7e23ff),
                Utils.GetRgbColor(0x419d2aff),
                Utils.GetRgbColor(0x1485cbff)
    };

    public static readonly Color[] slot = new Color[]
    {
                Utils.GetRgbColor(0x6bbf1166),
                Utils.GetRgbColor(0x3c9f1e66),
                Utils.GetRgbColor(0x10674766)
    };

    /// <summary>
    /// Entry 0 tints opened dictionary items and entry 1 tints closed ones.
    /// </summary>
    public static readonly Color[] openClose = new Color[]
            {
                Utils.GetRgbColor(0xffffffff),
                Utils.GetRgbColor(0x333333ff)
            };

    /// <summary>
    /// Ten entries, of which the last four are identical.
    /// </summary>
    public static readonly Color[] level = new Color[]
            {
                Utils.GetRgbColor(0xb5d4ff),
                Utils.GetRgbColor(0xb5f0ff),
                Utils.GetRgbColor(0xb5fff0),
                Utils.GetRgbColor(0xb5ffd4),
                Utils.GetRgbColor(0xcaffb5),
                Utils.GetRgbColor(0xefffb5),
                Utils.GetRgbColor(0xffcfb5),
                Utils.GetRgbColor(0xffcfb5),
                Utils.GetRgbColor(0xffcfb5),
                Utils.GetRgbColor(0xffcfb5),
            };
}
