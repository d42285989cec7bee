/*
 * Fills #{…} placeholders in translated text with game values. The product fields and diamond cost
 * are set beforehand through the setters, while turn, targets and deadline are read live from
 * GameVariables on each call. Each tag is replaced everywhere it appears, and text without tags is
 * returned unchanged.
 */
using ELDETEC;
using UnityEngine;

public class TagProcessor : Singleton<TagProcessor>, ITagProcessor {
    static private readonly int blockTypeNameKey = 1100;

    protected EBlockType productType;
    protected int productLevel;
    protected int productNumGen;
    protected float productRate;
    protected float productScale;
    protected int useDiamond;

    public string Process (string text) {
        var currCityLevel = GameVariables.Instance.CityLevel;

        if (text.Contains ("#{product_type}")) {
            var blockType = (int)productType;
            // Block type names are stored under consecutive text keys from 1100, so an enum value
            // of 2 looks up key 1102.
            int key = blockTypeNameKey + blockType;
            text = text.Replace ("#{product_type}", TranslateManager.Instance.GetText (key.ToString ()));
        }

        if (text.Contains ("#{product_level}")) {
            // Stored levels count from 0, so a level of 0 is shown as 1.
            text = text.Replace ("#{product_level}", (productLevel + 1).ToString ());
        }

        if (text.Contains ("#{product_rate}")) {
            text = text.Replace ("#{product_rate}", productRate.ToString ());
        }

        if (text.Contains ("#{product_num_gen}")) {
            text = text.Replace ("#{product_num_gen}", productNumGen.ToString ());
        }

        if (text.Contains ("#{product_scale}")) {
            text = text.Replace ("#{product_scale}", productScale.ToString ());
        }

        if (text.Contains ("#{turn}")) {
            text = text.Replace ("#{turn}", GameVariables.Instance.Turn.ToString ());
        }

        if (text.Contains ("#{achieved_target}")) {
            var arr = GameVariables.Instance.CityLevelUpTable;
            // The target just reached is the table entry before the current level, so this needs
            // CityLevel of at least 1; at level 3 it reads entry 2.
            var achievedTarget = arr [currCityLevel - 1];
            text = text.Replace ("#{achieved_target}", achievedTarget.ToString ());
        }

        if (text.Contains ("#{deadline}")) {
            var arr = GameVariables.Instance.DeadLineTable;
            // Deadline and next target both use the entry at the current level, for example entry
            // 3 at level 3.
            var deadline = arr [currCityLevel];
            text = text.Replace ("#{deadline}", deadline.ToString ());
        }

        if (text.Contains ("#{next_target}")) {
            var arr = GameVariables.Instance.CityLevelUpTable;
            var nextTarget = arr [currCityLevel];
            text = text.Replace ("#{next_target}", nextTarget.ToString ());
        }

        if (text.Contains ("#{use_diamond}")) {
            text = text.Replace ("#{use_diamond}", useDiamond.ToString ());
        }

        return text;
    }

    public void SetProductType (EBlockType t) {
        productType = t;
    }

    public void SetProductLevel (int l) {
        productLevel = l;
    }

    public void SetProductRate (float r) {
        productRate = r;
    }

    public void SetProductNumGen (int n) {
        productNumGen = n;
    }

    public void SetProductScale (float s) {
        productScale = s;
    }

    public void SetUseDiamond (int i) {
        useDiamond = i;
    }
}
