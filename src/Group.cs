/*
 * Runs one falling piece made of child Block objects. Each frame it reads mouse or touch input to
 * shift, rotate or hard-drop the piece, and it steps the piece down one cell once fallSpeed
 * seconds have passed since the last step. Every move first builds the candidate world positions
 * of all children and asks GameController.CheckIsValidPosition about them; only then does it
 * change transform.position, so a move happens in full or not at all. When a downward step fails,
 * the piece lands: its blocks turn Normal, the move counter drops, the next piece may spawn, the
 * ghost is destroyed and the component disables itself. While both magic-candy flags are set,
 * ShadowWork keeps a faded copy of the piece at the spot where it would land.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Group : MonoBehaviour
{
    /// <summary>
    /// Horizontal drag distance, in world units, that triggers one sideways step; it is also the
    /// minimum vertical drag for a hard drop.
    /// </summary>
    private float threshold = 1.2f;
    /// <summary>
    /// A vertical drag longer than this, with no sideways step made, switches the piece to fast
    /// falling.
    /// </summary>
    private float moveDownThreshold = 0.5f;
    public List<Block> blockList;

    private GameController _gameContorller;
    /// <summary>
    /// Time.time of the last downward step attempt; CheckUserInput compares against it to pace
    /// gravity.
    /// </summary>
    private float fall;
    /// <summary>
    /// Seconds between automatic steps: 0.1 during a vertical drag, 1.2 with the slow-fall booster,
    /// otherwise the level's value.
    /// </summary>
    private float fallSpeed;
    private Vector2 touchDownPos;
    private bool isTouched;


    private float currentTouchedTime;
    /// <summary>
    /// Pointer movement since the previous frame in world units, positive when the pointer moves
    /// down.
    /// </summary>
    private float swipeDownSpeed;

    /// <summary>
    /// Set once the current touch has made a sideways step or a hard drop; a release then no longer
    /// counts as a tap.
    /// </summary>
    private bool isMoved;
    private float preMouseY;

    /// <summary>
    /// Landing preview created by ShadowWork; the GroupState setter shows it only in
    /// GroupState.start.
    /// </summary>
    public Group ghostGroup;

    protected GameData _gd;

    private GroupState groupState;

    private GroupType _groupType;

    /// <summary>
    /// Set after a hard drop and never cleared by this class, so new presses are ignored for the
    /// rest of this piece's life.
    /// </summary>
    private bool isFastMoveDown;
    /// <summary>
    /// Set when a vertical drag sped up the fall, so the release is not treated as a tap.
    /// </summary>
    private bool isMoveDown;

    public GroupState GroupState {
        get
        {
            return groupState;
        }
        set
        {
            groupState = value;
            // Any state other than start hides the ghost, and returning to start shows it again;
            // with no ghost yet, only the state is stored.
            if (ghostGroup)
            {
                if (groupState != GroupState.start)
                {
                    ghostGroup.gameObject.SetActive(false);
                }
                else
                {
                    ghostGroup.gameObject.SetActive(true);
                }
            }
        }
    }

    public GroupType GroupType { get => _groupType; set => _groupType = value; }

    private void Awake()
    {
        _gameContorller = Helper.GC();
        for (int i = 0; i < transform.childCount; i++)
        {
            Block _block = transform.GetChild(i).GetComponent<Block>();
            blockList.Add(_block);
            if (_block)
            {
                // Each child Block is given a random type from GetBlockType and marked as
                // belonging to a group.
                _block.Type = GetBlockType();
                _block.blockIsInGroup = true;
            }
        }
    }

    /// <summary>
    /// Sets every active Block under the group, at any depth, to Suspend.
    /// </summary>
    public void ResetBlockState()
    {

        Block[] blockArr = transform.GetComponentsInChildren<Block>();

        foreach (Block item in blockArr)
        {
            item.State = BlockState.Suspend;
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
        _gd = GameData.Instance;
        fallSpeed = GameData.SD().blockFallSpeed;
        // The slow-fall booster fixes the interval at 1.2 seconds; the same rule is applied again
        // after each release and each sideways step.
        if (Helper.UC().isUsingBlockFallSpeedSlowBooster)
        {
            fallSpeed = 1.2f;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // The ghost is recomputed every frame before input is handled, so it follows moves made in
        // the previous frame.
        if (Helper.UC().isUsingMagicCandyBooster && Helper.UC().isUsingMagicCandyBoosterDelay)
        {
            ShadowWork();
        }
        CheckUserInput();
    }

    private void ShadowWork()
    {
        List<Vector2> downFlowPosListParent = new List<Vector2>();
        if (ghostGroup == null)
        {
            // On the first call the group is cloned under the same parent; disabling the clone's
            // Group stops it from reading input or falling.
            ghostGroup = Instantiate(this, transform.parent).GetComponent<Group>();
            ghostGroup.enabled = false;
            for (int i = 0; i < ghostGroup.transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                GameObject ghostChild = ghostGroup.transform.GetChild(i).gameObject;
                // Each ghost child gets the original's sprite, drawn behind it at sortingOrder -1
                // with 60% opacity and half scale, and its Block component is removed.
                ghostChild.GetComponentInChildren<SpriteRenderer>().sprite = child.GetComponentInChildren<SpriteRenderer>().sprite;
                ghostChild.GetComponentInChildren<SpriteRenderer>().sortingOrder = -1;
                ghostChild.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.6f);
                ghostChild.transform.localScale = new Vector2(0.5f, 0.5f);
                Destroy(ghostChild.GetComponent<Block>());
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            // Probing starts one cell below each child; with a block height of 1, a child at y=3
            // is first tested at y=2.
            downFlowPosListParent.Add((Vector2)(child.transform.position + new Vector3(0, -GameData.blockSize.height, 0)));
        }

        // This counter is shared by all children: once it passes 999, each later child moves at
        // most one more step, which bounds the work done in one frame.
        int escapeProgramWork = 0;
        for (int i = 0; i < downFlowPosListParent.Count(); i++)
        {
            Vector2 item = downFlowPosListParent[i];
            // Each cell is tested on its own, so it sinks until its own column is blocked,
            // regardless of where the other children are.
            while (Helper.GC().CheckIsValidPosition(new List<Vector2>() { item }, transform))
            {
                item -= new Vector2(0, GameData.blockSize.height);
                escapeProgramWork++;
                if (escapeProgramWork > 999)
                {
                    break;
                }
            }
            downFlowPosListParent[i] = item;
        }

        for (int i = 0; i < ghostGroup.transform.childCount; i++)
        {
            Transform child = ghostGroup.transform.GetChild(i);
            // The probe stops on the first invalid cell, so one block height is added back to
            // reach the last valid one.
            child.position = downFlowPosListParent[i] + new Vector2(0, GameData.blockSize.height);
        }

        // Because each cell sank independently, children that share a column land in the same
        // cell; for example, three children with rows 4, 5 and 6 end with ghost offsets of 0, 1
        // and 2 cells.
        for (int i = 0; i < transform.childCount; i++)
        {
            Block currentBlock = transform.GetChild(i).GetComponent<Block>();
            Transform currentGhostChild = ghostGroup.transform.GetChild(i);
            for (int j = i + 1; j < transform.childCount; j++)
            {
                Block nextBlock = transform.GetChild(j).GetComponent<Block>();
                Transform nextGhostChild = ghostGroup.transform.GetChild(j);
                int rowDistance = nextBlock.Pos.row - currentBlock.Pos.row;
                if (currentBlock.Pos.column == nextBlock.Pos.column)
                {
                    // Each block of the group below it in its column raises its ghost one cell.
                    if (rowDistance > 0)
                    {
                        nextGhostChild.position += new Vector3(0, GameData.blockSize.height, 0);
                    }
                    else if (rowDistance < 0)
                    {
                        currentGhostChild.position += new Vector3(0, GameData.blockSize.height, 0);
                    }
                }
            }
        }

    }

    /// <summary>
    /// A press starts a gesture unless a hard drop has already happened. On release the normal fall
    /// interval is restored, and a touch that neither moved sideways nor sped the fall counts as a
    /// tap and rotates the piece.
    /// </summary>
    private void CheckUserInput()
    {
        if (Input.GetMouseButtonDown(0) && !isFastMoveDown)
        {
            isTouched = true;
            // Pointer positions are converted to world space, so both thresholds are in world
            // units rather than pixels.
            touchDownPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            currentTouchedTime = Time.time;

            preMouseY = touchDownPos.y;

            isMoved = false;
            isMoveDown = false;


        }

        if (Input.GetMouseButtonUp(0) && isTouched)
        {
            isTouched = false;
            if (Helper.UC().isUsingBlockFallSpeedSlowBooster)
            {
                fallSpeed = 1.2f;
            }
            else
            {
                fallSpeed = GameData.SD().blockFallSpeed;
            }

            // check if this tap is rotate
            if (!isMoved && !isMoveDown)
            {
                Rotate();
            }
        }

        if (isTouched)
        {
            Vector2 currentTouchMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Measured from touchDownPos, which moves to the current pointer after every sideways
            // step.
            Vector2 gapVector = currentTouchMousePos - touchDownPos;

            swipeDownSpeed = (preMouseY - currentTouchMousePos.y);
            preMouseY = currentTouchMousePos.y;

            // Each time the drag passes 1.2 units horizontally, the piece tries one cell and the
            // reference point resets, so a slow 3-unit drag gives two steps.
            if (Mathf.Abs(gapVector.x) > threshold) // swipe horizontal
            {
                isMoved = true;
                if (gapVector.x < 0)
                {
                    MoveLeft();
                    if (Helper.UC().isUsingBlockFallSpeedSlowBooster)
                    {
                        fallSpeed = 1.2f;
                    }
                    else
                    {
                        fallSpeed = GameData.SD().blockFallSpeed;
                    }
                }
                else
                {
                    MoveRight();
                    if (Helper.UC().isUsingBlockFallSpeedSlowBooster)
                    {
                        fallSpeed = 1.2f;
                    }
                    else
                    {
                        fallSpeed = GameData.SD().blockFallSpeed;
                    }
                }
                touchDownPos += gapVector;
            }
            else if (!isMoved && Mathf.Abs(gapVector.y) > moveDownThreshold) // swip vertical
            {
                fallSpeed = 0.1f;
                isMoveDown = true;
            }
            else
            {
            }

            // A hard drop needs the pointer moving down more than 0.5 units in one frame and a
            // total vertical drag above 1.2 units. It calls MoveDown at most 13 times and stops
            // earlier when a step fails, which lands the piece.
            if (!isMoved && swipeDownSpeed > 0.5f && Mathf.Abs(gapVector.y) > threshold)
            {
                var tryTimes = 0;
                bool result = false;
                do
                {
                    result = MoveDown();
                    tryTimes++;
                    if (tryTimes>12)
                    {
                        break;
                    }

                } while (result);
                isMoved = true;
                fall = Time.time;
                isFastMoveDown = true;
            }
        }

        // Gravity runs every frame whatever the touch state; because MoveDown resets fall, the
        // piece steps at most once per interval.
        if (Time.time - fall >= fallSpeed)
        {
            MoveDown();
        }
    }

    /// <summary>
    /// Shifts the whole group one cell left only if every shifted child position is valid, and
    /// returns whether it moved; MoveRight is the mirror image.
    /// </summary>
    private bool MoveLeft()
    {
        bool result = false;
        List<Vector2> pos = new List<Vector2>(); // group block pos + offset - [1,0,0]
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform children = transform.GetChild(i);
            pos.Add((Vector2)(children.position + new Vector3(-GameData.blockSize.height, 0, 0)));
        }

        if (_gameContorller.CheckIsValidPosition(pos, transform))
        {
            transform.position += new Vector3(-GameData.blockSize.height, 0, 0);
            result = true;
        }

        return result;
    }

    private bool MoveRight()
    {
        bool result = false;
        List<Vector2> pos = new List<Vector2>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform children = transform.GetChild(i);
            pos.Add((Vector2)(children.position + new Vector3(GameData.blockSize.height, 0, 0)));
        }

        if (_gameContorller.CheckIsValidPosition(pos, transform))
        {
            transform.position += new Vector3(GameData.blockSize.height, 0, 0);
            result = true;
        }
        return result;
    }

    private bool MoveDown()
    {
        // A disabled group has already landed, so the hard-drop loop and the timer cannot move it
        // again.
        if (!enabled)
        {
            return false;
        }
        List<Vector2> posList = new List<Vector2>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform children = transform.GetChild(i);
            posList.Add((Vector2)(children.position + new Vector3(0, -GameData.blockSize.height, 0)));
        }

        bool result = Helper.GC().CheckIsValidPosition(posList, transform);
        if (result)
        {
            transform.position += new Vector3(0, -GameData.blockSize.height, 0);
            for (int i = 0; i < transform.childCount; i++)
            {
                Block currentBlock = transform.GetChild(i).GetComponent<Block>();
                // Each Block's LateUpdate is called right away, so the blocks react to the new
                // position within this same step.
                currentBlock.LateUpdate();
            }
        }
        else
        {
            // Landing: each block leaves the group, turns Normal and plays its drop animation, and
            // the Drop sound is requested once per block.
            for (int i = 0; i < transform.childCount; i++)
            {
                Block currentBlock = transform.GetChild(i).GetComponent<Block>();
                currentBlock.State = BlockState.Normal;
                currentBlock.blockIsInGroup = false;
                currentBlock.DropDownAnim();
                Helper.GD().audioSourcePlayer.PlayWithName("Drop");
            }

            // One move is used per landed piece, and the count is clamped so it never goes below
            // zero.
            Helper.GC().CurrentPlayerMoveNum--;
            if (Helper.GC().CurrentPlayerMoveNum <= 0)
            {
                Helper.GC().CurrentPlayerMoveNum = 0;
            }

            _gameContorller.ChangeBlockToFall();

            // No new piece spawns during InHappyTime or PendingLevelFailed.
            if (GameData.Instance.gamePlayState != GamePlayState.InHappyTime && GameData.Instance.gamePlayState != GamePlayState.PendingLevelFailed)
            {
                _gameContorller.SpawnNextGroupBeforeNoEffect();
            }

            if (ghostGroup)
            {
                ghostGroup.gameObject.SetActive(false);
                Destroy(ghostGroup.gameObject);
            }
            // Disabling stops Update for this piece; cleaning its blockList is handed to Helper.DW
            // with a zero delay.
            enabled = false;
            Helper.DW(0, () => _gameContorller.BlockCleaningWork(blockList));
        }

        // fall is reset after every attempt, whether or not it moved, so the next automatic step
        // waits a full interval.
        fall = Time.time;

        return result;
    }

    public void Rotate()
    {
        List<Vector2> downPosList = new List<Vector2>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform children = transform.GetChild(i);
            downPosList.Add((Vector2)(children.position + new Vector3(0, -GameData.blockSize.height, 0)));
        }

        // Rotation is tried only while the group could still move one cell down, so a piece
        // resting on something cannot rotate.
        if (_gameContorller.CheckIsValidPosition(downPosList, transform))
        {
            // groupType3 does not rotate its transform; its blocks swap places instead: block 0
            // takes block 1's spot, 1 takes 3's, 3 takes 2's and 2 takes 0's. This needs at least
            // four entries in blockList.
            if (_groupType == GroupType.groupType3)
            {
                Vector2 storeBlockPos3 = blockList[0].transform.position;
                Vector2 storeBlockPos1 = blockList[1].transform.position;
                Vector2 storeBlockPos4 = blockList[2].transform.position;
                Vector2 storeBlockPos2 = blockList[3].transform.position;

                blockList[0].transform.position = storeBlockPos1;
                blockList[1].transform.position = storeBlockPos2;
                blockList[2].transform.position = storeBlockPos3;
                blockList[3].transform.position = storeBlockPos4;
            }
            else
            {

                List<Vector2> posList = new List<Vector2>();
                List<Vector2> posListLeft = new List<Vector2>();
                List<Vector2> posListRight = new List<Vector2>();

                // The group is turned 90° only to read where the children would be, then turned
                // back; each rotated position is also recorded one cell to the left and one cell
                // to the right.
                transform.Rotate(0, 0, 90);
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform children = transform.GetChild(i);
                    posList.Add((Vector2)children.position);
                    posListLeft.Add((Vector2)(children.position + new Vector3(-GameData.blockSize.width, 0, 0)));
                    posListRight.Add((Vector2)(children.position + new Vector3(GameData.blockSize.width, 0, 0)));
                }
                transform.Rotate(0, 0, -90);

                if (_gameContorller.CheckIsValidPosition(posList, transform))
                {
                    transform.Rotate(0, 0, 90);

                    for (int i = 0; i < transform.childCount; i++)
                    {
                        Transform children = transform.GetChild(i);
                        // Turning each child -90° cancels the parent's +90°, so the block sprites
                        // keep their world orientation.
                        children.transform.Rotate(0, 0, -90);
                    }
                }
                else
                {

                    // A blocked rotation is retried shifted right when only the left-shifted test
                    // fails, or shifted left when only the right-shifted test fails; when both
                    // tests fail or both pass, the rotation is dropped.
                    if (!_gameContorller.CheckIsValidPosition(posListLeft, transform) &&
                   _gameContorller.CheckIsValidPosition(posListRight, transform))
                    {
                        if (MoveRight())
                        {
                            transform.Rotate(0, 0, 90);

                            for (int i = 0; i < transform.childCount; i++)
                            {
                                Transform children = transform.GetChild(i);
                                children.transform.Rotate(0, 0, -90);
                            }
                        }
                    }


                    if (_gameContorller.CheckIsValidPosition(posListLeft, transform) &&
                                       !_gameContorller.CheckIsValidPosition(posListRight, transform))
                    {
                        if (MoveLeft())
                        {
                            transform.Rotate(0, 0, 90);

                            for (int i = 0; i < transform.childCount; i++)
                            {
                                Transform children = transform.GetChild(i);
                                children.transform.Rotate(0, 0, -90);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a block type by weighted roll. A number from 0 to 99 is checked against consecutive
    /// ranges built from blockTypeRateDic's rates in key order. For example, with rates {"1":30,
    /// "2":70}, a roll of 45 misses [0,30], the sum becomes 30, and [30,100] matches, giving type
    /// 2. A roll on a boundary goes to the earlier key, and if no range matches, type1 is returned.
    /// </summary>
    private BlockType GetBlockType()
    {
        int rndNum = Random.Range(0, 100);

        float sum = 0f;

        BlockType result = BlockType.type1;

        foreach (var item in GameData.SD().blockTypeRateDic.dictionary.Keys.ToList())
        {
            var rate = GameData.SD().blockTypeRateDic.dictionary[item];
            if (rndNum <= sum + rate && rndNum >= sum)
            {
                var colorMixData = GetChoiseBlockTypeByKeyStr(item);
                var bType = colorMixData[0];

                result = (BlockType)bType;

                break;
            }
            else
            {
                sum += rate;
            }
        }

        return result;
    }

    public static int[] GetChoiseBlockTypeByKeyStr(string key)
    {
        // "3:1" gives [3, 1]; a part that is not a number makes Convert.ToInt32 throw
        // FormatException.
        return System.Array.ConvertAll(key.Split(':'), System.Convert.ToInt32);
    }
}
