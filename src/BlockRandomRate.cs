/*
 * Hands out (EBlockType, int) pairs for a chosen level using a shuffle-bag scheme rather than
 * independent random picks. A static constructor fills one fixed pool per level. ChangeLevel or
 * SetWorkArray then installs the active array, and GetRandom returns that array's entries one at a
 * time, reshuffling whenever its position wraps back to 0. Between two shuffles every position of
 * the array is read exactly once, so the mix of types and second values over one pass matches the
 * installed pool. The work array starts null, so ChangeLevel or SetWorkArray must run before the
 * first GetRandom or dumpWorkArray call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;
using System.Linq;

/// <summary>
/// Every member is static, so one work array and one draw position are shared by all callers in the
/// process, and a level change made by any caller affects every later draw.
/// </summary>
public class BlockRandomRate
{                
    /// <summary>
    /// One pool per level, indexed 0 to 24. In every pool, house, shop, forest and factory appear
    /// in equal numbers and carry the same second values. Those values climb from 0 up to 7 across
    /// levels 0 to 19, and from level 20 on they mix 5, 6 and 7.
    /// </summary>
    protected static ELDETEC.Tuple<EBlockType, int>[][] rate;
    /// <summary>
    /// Position of the next entry GetRandom reads from randomTypeWorkArray. It runs from 0 to
    /// Length-1 and then wraps, and the value 0 is what triggers a reshuffle before the read.
    /// </summary>
    protected static int randomTypeWorkIndex;
    /// <summary>
    /// The array GetRandom draws from. It is null until ChangeLevel or SetWorkArray assigns it, and
    /// right after ChangeLevel it is the very array object stored in rate[level], not a copy.
    /// </summary>
    protected static ELDETEC.Tuple<EBlockType, int>[]   randomTypeWorkArray;
    /// <summary>
    /// The setter stores any int without a check. The next GetRandom indexes randomTypeWorkArray
    /// with it, so a value outside 0 to Length-1 makes that read throw IndexOutOfRangeException,
    /// and setting 0 makes the next draw reshuffle first.
    /// </summary>
    public static int RandomTypeWorkIndex { get{ return randomTypeWorkIndex; } set{ randomTypeWorkIndex = value; }}
    /// <summary>
    /// Returns the live array reference, so a caller that assigns into its elements changes what
    /// later draws return.
    /// </summary>
    public static ELDETEC.Tuple<EBlockType, int>[] RandomTypeWorkArray { get{ return randomTypeWorkArray; } }
        
    /// <summary>
    /// The largest pool built in the static constructor, level 21, holds 24 entries, which is below
    /// this value.
    /// </summary>
    public const int cMaxRandomTypeWorkArraySize = 32;
    /// <summary>
    /// Runs once, before any static member of the class is first used, so rate is complete by the
    /// time ChangeLevel or SetWorkArray indexes it. Levels 14, 18 and 19 hold 16 entries; levels
    /// 20, 22, 23 and 24 hold 20; level 21 holds 24; all others hold 12. Each size is a multiple of
    /// four, which gives every type the same share.
    /// </summary>
    static BlockRandomRate()
    {
        // Twenty-five slots means valid levels are 0 to 24, and every slot is assigned below, so
        // no rate entry stays null.
        rate = new ELDETEC.Tuple<EBlockType, int>[25][];
            
        // Levels 0 to 2 are identical: three entries per type, all with second value 0, so every
        // draw at these levels yields 0 as its second value.
        rate[0] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0)
        };

        // Same contents as level 0, so moving between levels 0 and 1 changes which array object is
        // drawn from but not the mix a pass produces.
        rate[1] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0)
        };

        // Also identical to levels 0 and 1. Level 3 is the first pool where a nonzero second value
        // appears.
        rate[2] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0)
        };
        // Each type now has values 0, 0, 1, so one 12-draw pass yields exactly four entries with
        // 1, one per type, and eight with 0.
        rate[3] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1)
        };
        // Values per type are 0, 1, 1, so a 12-draw pass yields eight entries carrying 1 and four
        // carrying 0.
        rate[4] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 0),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 0),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 0),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1)
        };
        // All twelve entries carry 1. The stepping of levels 3 to 5 (one, then two, then three
        // entries per type raised) repeats at levels 6 to 8, one value higher.
        rate[5] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1)
        };
        // Values per type are 1, 1, 2: one of the three entries for each type is raised to 2.
        rate[6] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 2),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 2),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 2),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 2)
        };
        // Values per type are 1, 2, 2, so a pass yields four entries with 1 and eight with 2.
        rate[7] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 1),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 2),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 2),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 2),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 1),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 2),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 1),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 2),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 2)
        };
        // All entries carry 2, which completes the second group of three levels.
        rate[8] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 2),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 2),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 2),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 2),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 2),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 2),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 2),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 2)
        };
        // Values per type are 2, 2, 3, starting the next step; the second values over one pass sum
        // to (2+2+3)×4 = 28.
        rate[9] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 2),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 2),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 3),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 3),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 2),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 3),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 2),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 2),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 3)
        };
        // Every entry carries 3, a jump from level 9 with no 2, 3, 3 stage between them; the pass
        // sum rises from 28 to 3×12 = 36.
        rate[10] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 3),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 3),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 3),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 3),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 3),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 3),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 3),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 3)
        };
        // Values per type are 3, 3, 4.
        rate[11] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 3),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 3),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 4),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 4),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 4),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 3),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 3),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 4)
        };
        // Values per type are 3, 4, 4, so a pass sums to (3+4+4)×4 = 44.
        rate[12] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 3),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 4),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 4),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 4),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 3),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 4),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 3),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 4),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 4)
        };
        // Values per type are 4, 4, 5; no level has all entries at 4, so this follows level 12
        // directly.
        rate[13] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 4),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 4),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 4),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 4),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5)
        };
        // First 16-entry pool: four entries per type with values 4, 4, 5, 5, so a pass lasts 16
        // draws and half of them carry 5.
        rate[14] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 4),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 4),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 4),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 4),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 4),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5)
        };
        // Back to 12 entries, all with value 5. ChangeLevel resets randomTypeWorkIndex, so moving
        // here from the 16-entry level 14 never leaves the position past the end.
        rate[15] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5)
        };
        // Values per type are 5, 5, 6.
        rate[16] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6)
        };
        // All twelve entries carry 6.
        rate[17] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6)
        };
        // Sixteen entries with values 6, 6, 7, 7 per type, so 8 of the 16 draws in a pass carry 7.
        rate[18] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),          
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),            
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),        
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7)
        };
        // Sixteen entries with values 6, 7, 7, 7 per type, so 12 of 16 draws carry 7. That is 75
        // percent, the highest share of 7 at any level.
        rate[19] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7)
        };


        // Twenty entries with values 5, 5, 6, 6, 7 per type. Compared with level 19, the low end
        // drops back to 5 and only 4 of 20 draws carry 7.
        rate[20] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7)
        };
        // The largest pool, 24 entries, with values 5, 6, 6, 6, 7, 7 per type. A pass takes 24
        // draws: four with 5, twelve with 6 and eight with 7.
        rate[21] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7)
        };        
        // Twenty entries with values 5, 6, 6, 7, 7 per type; level 23 below has the same contents.
        rate[22] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7)
        };        
        // Same contents as level 22. A ChangeLevel from 22 to 23 therefore keeps the mix, but it
        // still resets the position, so the next draw reshuffles.
        rate[23] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7)
        };        
        // Last pool, 20 entries with values 5, 6, 7, 7, 7 per type, so 12 of 20 draws carry 7. A
        // level of 25 or more passed to ChangeLevel or SetWorkArray indexes past this slot and
        // throws.
        rate[24] = new ELDETEC.Tuple<EBlockType, int>[]
        {
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.house, 7), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.shop, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 5), 
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.forest, 7),   
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 5),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 6),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7),
            new ELDETEC.Tuple<EBlockType, int>(EBlockType.factory, 7)
        };        
    }
                
    /**
   *  table から現在の raride に最適なものを randomTypeWorkArray にセットする.
   */
    public static void ChangeLevel( int level)
    {
        // Setting 0 makes the next GetRandom shuffle before its first read, so draws from the new
        // pool start a fresh pass of exactly Length draws. The reset happens before the indexing
        // below, so an out-of-range level throws with the position already 0 and the old array
        // still installed.
        randomTypeWorkIndex   = 0;
        // Stores the pool's reference, not a copy, so at this point the work array and rate[level]
        // are the same object.
        randomTypeWorkArray = rate[level];
    }
        
        
        
    /// <summary>
    /// Sends every entry of the work array, in its current and possibly shuffled order, with its
    /// position to the Unity console. It reads randomTypeWorkArray directly, so it throws
    /// NullReferenceException if no array has been installed yet.
    /// </summary>
    public static void dumpWorkArray()
    {
        string str = "" ;
        // Builds one line per entry; for example, entry 0 of level 0 before any shuffle gives "i :
        // 0, house,0", since the enum prints its member name and Item2 prints as a number.
        for( int i = 0 ;i < randomTypeWorkArray.Length ; ++i ) 
        {                        
            ELDETEC.Tuple<EBlockType, int> t = randomTypeWorkArray[i];
            str += "i : " + i + ", " + t.Item1 + "," + t.Item2 + "\n";
        }
        // Logged as a single multi-line message, so a 24-entry pool appears as one console entry.
        Debug.Log( str );
    }
        
    /// <summary>
    /// Installs a work array from raw int pairs. The level only sets the length: the tuples stored
    /// in rate[level] are never read, and the first rate[level].Length pairs of a are used. Extra
    /// pairs are ignored, while a shorter array makes the loop throw IndexOutOfRangeException after
    /// the field has already been replaced.
    /// </summary>
    public static void SetWorkArray( int level , ELDETEC.Tuple<int, int>[] a )
    {
        // A new array is allocated, so rate[level] itself is not altered. randomTypeWorkIndex is
        // left unchanged, so if it is not 0, the next GetRandom reads this array in the given
        // order from that position, without a shuffle, until the index wraps.
        randomTypeWorkArray   = new ELDETEC.Tuple<EBlockType, int>[ rate[level].Length ];
            
        for( int i = 0 ;i < randomTypeWorkArray.Length ; ++i ) 
        {                        
            // The cast turns each Item1 into EBlockType without checking that it names a defined
            // member, and Item2 is taken as is.
            randomTypeWorkArray[ i ] = new ELDETEC.Tuple<EBlockType, int>( (EBlockType)a[i].Item1, a[i].Item2 );
        }     
            
        // Every call logs the installed array, so each SetWorkArray produces one console message
        // through dumpWorkArray.
        dumpWorkArray();
    }
        
        
    /**
   * シャッフルした列から 順に 切り出し、最後の要素がでたら シャッフルする.       
   */
    public static ELDETEC.Tuple<EBlockType, int> GetRandom()
    {
        // The shuffle runs only at position 0: before the first draw after ChangeLevel, and each
        // time the previous pass has ended. The field is passed by ref, so whatever array
        // Utils.Shuffle leaves in it is the one read below.
        if (randomTypeWorkIndex ==0 ) { Utils.Shuffle<ELDETEC.Tuple<EBlockType, int>>(ref randomTypeWorkArray);}

        // Reads at the current position before advancing it, so the value the index held on entry
        // decides which entry is returned.
        ELDETEC.Tuple<EBlockType, int> randomType = randomTypeWorkArray[ randomTypeWorkIndex ];
        // Advances with wraparound. With 12 entries, index 11 returns the last entry and becomes
        // (11 + 1) % 12 = 0, so the following call reshuffles; for this one-dimensional array,
        // GetLength(0) equals Length.
        randomTypeWorkIndex = (randomTypeWorkIndex + 1)%randomTypeWorkArray.GetLength(0);
        // Each call returns exactly one entry, and a new pass begins only after all Length
        // positions have been read once.
        return  randomType;
    }
        
}
