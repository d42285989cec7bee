/*
 * Collects one play session's statistics in a single in-memory record. In debug builds with
 * sending enabled, it uploads that record to NCMB as one PlayRecord object. Game code fills the
 * record as play goes on: the setters overwrite level and final slots, and item use is appended
 * turn by turn. SendPlayRecord flattens the record into fields named after the level or item
 * index. ReceivePlayRecord fetches every PlayRecord object back, and writePlayRecord dumps each
 * one to its own file, one value per line.
 */
using System.Collections.Generic;
using UnityEngine;
using NCMB;

public class PlayRecordManager : ELDETEC.SingletonMonoBehaviour<PlayRecordManager>
{
    /// <summary>
    /// Created once in Awake and reset in place by ClearRecord, never replaced, so every setter and
    /// SendPlayRecord work on the same object.
    /// </summary>
    Record record;

    /// <summary>
    /// True whenever Unity reports any network route, carrier or local area; it does not check that
    /// the backend actually answers.
    /// </summary>
    public bool IsSendable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

    /// <summary>
    /// Resets every field in place, including all 20 level slots and both item slots. The literal
    /// loop counts must match the array sizes set in Record's constructor.
    /// </summary>
    public void ClearRecord()
    {
        record.playCount = 0;

        record.finalLevel = 0;
        record.finalPopuration = 0;
        record.finalRes[0] = 0;
        record.finalRes[1] = 0;
        record.finalRes[2] = 0;
        record.finalBuildings = "";
        record.finalReason = 0;

        for ( int i = 0; i < 20; i++ ) {
            // A null field stores an empty buildings string instead of walking the grid.
            SetLevelRecord( i, 0, 0, 0, 0, 0, null );
            SetLevelReward( i, ECityRes.coin, 0 );
        }

        for ( int i = 0; i < 2; i++ ) {
            // Replaces the nulls that Record's constructor leaves with empty strings, so
            // PushItemCount appends onto a known start.
            record.useItems[i] = "";
        }
    }

    public void SetPlayCount( int count )
    {
        record.playCount = count;
    }

    /// <summary>
    /// The argument order fixes the resource slot meaning used everywhere: 0 is coin, 1 is wood, 2
    /// is screw. The field grid is also captured as text.
    /// </summary>
    public void SetFinal( int level, int popuration, int coin, int wood, int screw, GameFieldController field, int reason )
    {
        record.finalLevel = level;
        record.finalPopuration = popuration;
        record.finalRes[0] = coin;
        record.finalRes[1] = wood;
        record.finalRes[2] = screw;
        record.finalBuildings = getBuildingsString( field );
        record.finalReason = reason;
    }

    /// <summary>
    /// level is an array index that is valid only from 0 to 19; any other value throws
    /// IndexOutOfRangeException. The resources are the amounts before that level's reward, which
    /// SetLevelReward stores separately.
    /// </summary>
    public void SetLevelRecord( int level, int turn, int merge, int coin, int wood, int screw, GameFieldController field )
    {
        record.levelRecords[level].turn = turn;
        record.levelRecords[level].resBeforeReward[0] = coin;
        record.levelRecords[level].resBeforeReward[1] = wood;
        record.levelRecords[level].resBeforeReward[2] = screw;
        record.levelRecords[level].buildings = field == null ? "" : getBuildingsString( field );
        record.levelRecords[level].mergeCount = merge;
    }

    /// <summary>
    /// Stores the enum as its int value, so the uploaded RewardType is the numeric ECityRes member.
    /// </summary>
    public void SetLevelReward(int level, ECityRes reward_type, int reward_amount )
    {
        record.levelRecords[level].rewardType = (int)reward_type;
        record.levelRecords[level].rewardAmount = reward_amount;
    }

    /// <summary>
    /// Appends the turn with a trailing comma, so turns 3 then 7 for the same item give "3,7,". The
    /// enum's int value picks slot 0 or 1; any other value throws.
    /// </summary>
    public void PushItemCount(EItemType t, int turn)
    {
        record.useItems[(int)t] += turn.ToString() + ",";
    }

    /// <summary>
    /// Walks the grid row by row, with y outer and x inner, and emits one comma-terminated token
    /// per slot. An empty slot gives just a comma; an occupied one gives the block type number
    /// followed by its level. For example, a 2x1 grid with (0,0) empty and (1,0) holding type 2 at
    /// level 3 gives ",23,".
    /// </summary>
    string getBuildingsString( GameFieldController field )
    {
        string r = "";
        for ( int y = 0; y < field.NumSlotY; y++ ) {
            for ( int x = 0; x < field.NumSlotX; x++ ) {
                BlockUnitController cur = field.FieldState[x, y];
                if ( cur == null ) {
                    r += ",";
                    continue;
                }
                r += ((int)cur.BlockType).ToString() + cur.Level.ToString() + ",";
            }
        }
        return r;
    }



    /// <summary>
    /// Result of the last SendPlayRecord call; it is reset to invalid at the start of each attempt.
    /// </summary>
    public enum ESendState : int
    {
        invalid = 0,
        failed,
        succeeded,
    }

    /// <summary>
    /// Result of the last ReceivePlayRecord call; failures are set from inside the query callback.
    /// </summary>
    public enum EReceiveState : int
    {
        invalid = 0,
        failed,
        succeeded,
    }

    ESendState sendState = ESendState.invalid;
    public ESendState SendState { get { return sendState; } }

    EReceiveState receiveState = EReceiveState.invalid;
    public EReceiveState ReceiveState { get { return receiveState; } }

    /// <summary>
    /// The NCMB class name used both for saving and for querying, so both sides address the same
    /// objects.
    /// </summary>
    const string cPlayRecordQueryName = "PlayRecord";



    private void Awake()
    {
        base.Awake();

        record = new Record();
        // Called right after construction so the item slots start as empty strings rather than
        // null.
        ClearRecord();
    }

    public void SendPlayRecord()
    {
        if ( !Debug.isDebugBuild ) return;   // リリース環境では送らない

        // A game setting gates sending as well; both early returns leave sendState untouched.
        if ( !GameVariables.Instance.isSendPlayRecord ) return;

        // Reset before the reachability check so a result left over from an earlier call is not
        // reported.
        sendState = ESendState.invalid;

        if ( !IsSendable ) {
            sendState = ESendState.failed;
            return;
        }
        // A new object is built on every call, so each send stores a separate row. Its id and
        // playCount later name the exported file.
        NCMBObject playRecordObj = new NCMBObject( cPlayRecordQueryName );
        playRecordObj["id"] = SystemInfo.deviceUniqueIdentifier;
        playRecordObj["playCount"] = record.playCount;
        playRecordObj["finalLevel"] = record.finalLevel;
        playRecordObj["finalPopuration"] = record.finalPopuration;
        playRecordObj["finalRes0"] = record.finalRes[0];
        playRecordObj["finalRes1"] = record.finalRes[1];
        playRecordObj["finalRes2"] = record.finalRes[2];
        playRecordObj["finalBuildings"] = record.finalBuildings;
        playRecordObj["finalReason"] = record.finalReason;
        // Each level becomes eight fields with the index embedded in the name; for example,
        // level5Res2 holds level 5's screw count before its reward.
        for ( int i = 0; i < 20; i++ ) {
            playRecordObj["level" + i.ToString() + "Turn"] = record.levelRecords[i].turn;
            playRecordObj["level" + i.ToString() + "MergeCount"] = record.levelRecords[i].mergeCount;
            playRecordObj["level" + i.ToString() + "Res0"] = record.levelRecords[i].resBeforeReward[0];
            playRecordObj["level" + i.ToString() + "Res1"] = record.levelRecords[i].resBeforeReward[1];
            playRecordObj["level" + i.ToString() + "Res2"] = record.levelRecords[i].resBeforeReward[2];
            playRecordObj["level" + i.ToString() + "Buildings"] = record.levelRecords[i].buildings;
            playRecordObj["level" + i.ToString() + "RewardType"] = record.levelRecords[i].rewardType;
            playRecordObj["level" + i.ToString() + "RewardAmount"] = record.levelRecords[i].rewardAmount;
        }
        for ( int i = 0; i < 2; i++ ) {
            playRecordObj["useItem" + i.ToString()] = record.useItems[i];
        }
        // Saves asynchronously; the callback records whether the upload succeeded.
        playRecordObj.SaveAsync( ( NCMBException e ) => { sendState = e == null ? ESendState.succeeded : ESendState.failed; } );
    }

    /// <summary>
    /// ContextMenu lets this run from the component's menu in the editor inspector.
    /// </summary>
    [ContextMenu( "ReceivePlayRecord" )]
    public void ReceivePlayRecord()
    {
        // Reset first so code polling ReceiveState sees invalid until the reachability check or
        // the callback decides.
        receiveState = EReceiveState.invalid;

        if ( !IsSendable ) {
            receiveState = EReceiveState.failed;
            return;
        }
        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>( cPlayRecordQueryName );

        // The query has no conditions, so it asks for all PlayRecord objects. The lambda runs once
        // the request completes.
        query.FindAsync( ( List<NCMBObject> obj_list, NCMBException e ) =>
        {
            if ( e != null ) {
                Debug.Log( "query find failed" );
                receiveState = EReceiveState.failed;
                return;
            }

            // An empty result is handled the same way as an error.
            if ( obj_list.Count == 0 ) {
                Debug.Log( "query find failed" );
                receiveState = EReceiveState.failed;
                return;
            }

            Debug.Log( "query find success" );

            writePlayRecord( obj_list );
            receiveState = EReceiveState.succeeded;
            return;
        } );
    }

    void writePlayRecord( List<NCMBObject> list )
    {
        foreach (NCMBObject obj in list) {
            // The file name joins id and playCount with no separator; for example, id abc with
            // playCount 4 gives abc4.csv. Another record with the same pair overwrites that file.
            string file_name = System.Convert.ToString( obj["id"] ) + System.Convert.ToString( obj["playCount"] ) + ".csv";
            // The path is relative to the working directory and leads to a Tools/PlayRecords
            // folder beside Assets. That folder must already exist, or StreamWriter throws.
            System.IO.StreamWriter csv = new System.IO.StreamWriter( "Assets/../Tools/PlayRecords/" + file_name );
            // Only line position identifies each value, so the write order here is the file
            // format.
            csv.WriteLine( System.Convert.ToString( obj["id"] ) );
            csv.WriteLine( System.Convert.ToString( obj["playCount"] ) );
            csv.WriteLine( System.Convert.ToString( obj["finalLevel"] ) );
            csv.WriteLine( System.Convert.ToString( obj["finalPopuration"] ) );
            csv.WriteLine( System.Convert.ToString( obj["finalRes0"] ) );
            csv.WriteLine( System.Convert.ToString( obj["finalRes1"] ) );
            csv.WriteLine( System.Convert.ToString( obj["finalRes2"] ) );
            csv.WriteLine( System.Convert.ToString( obj["finalBuildings"] ) );
            csv.WriteLine( System.Convert.ToString( obj["finalReason"] ) );
            // Each level writes seven lines, in the same order for every file.
            for ( int i = 0; i < 20; i++ ) {
                csv.WriteLine( System.Convert.ToString( obj["level" + i.ToString() + "Turn"] ) );
                csv.WriteLine( System.Convert.ToString( obj["level" + i.ToString() + "Res0"] ) );
                csv.WriteLine( System.Convert.ToString( obj["level" + i.ToString() + "Res1"] ) );
                csv.WriteLine( System.Convert.ToString( obj["level" + i.ToString() + "Res2"] ) );
                csv.WriteLine( System.Convert.ToString( obj["level" + i.ToString() + "Buildings"] ) );
                csv.WriteLine( System.Convert.ToString( obj["level" + i.ToString() + "RewardType"] ) );
                csv.WriteLine( System.Convert.ToString( obj["level" + i.ToString() + "RewardAmount"] ) );
            }
            for ( int i = 0; i < 2; i++ ) {
                csv.WriteLine( System.Convert.ToString( obj["useItem" + i.ToString()] ) );
            }
            csv.Flush();
            csv.Close();
        }
        Debug.Log( "Complete writePlayRecord" );
    }



    /// <summary>
    /// Snapshot of one level. resBeforeReward uses the same coin, wood, screw order as finalRes.
    /// </summary>
    class LevelRecord
    {
        public int turn;
        public int[] resBeforeReward;
        public int mergeCount;
        public int rewardType;
        public int rewardAmount;
        public string buildings;

        public LevelRecord()
        {
            turn = 0;
            resBeforeReward = new int[3];
            mergeCount = 0;
            rewardType = 0;
            rewardAmount = 0;
        }
    }

    /// <summary>
    /// Shape of one session: 20 level slots and 2 item-usage slots. ClearRecord, SendPlayRecord and
    /// writePlayRecord all loop over these sizes with literal counts.
    /// </summary>
    class Record
    {
        public int playCount;

        public int finalLevel;
        public int finalPopuration;
        public int[] finalRes;
        public string finalBuildings;
        public int finalReason;

        public LevelRecord[] levelRecords;

        public string[] useItems;

        public Record()
        {
            playCount = 0;
            finalLevel = 0;
            finalPopuration = 0;
            finalRes = new int[3];
            finalBuildings = "";
            finalReason = 0;

            levelRecords = new LevelRecord[20];
            for ( int i = 0; i < levelRecords.Length; i++ ) {
                levelRecords[i] = new LevelRecord();
            }

            useItems = new string[2];
        }
    }


}
