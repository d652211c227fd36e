/*
 * Picks the look of one grid cell once, in Start, from which of its eight neighbours the game
 * controller reports as occupied. Awake caches the controller before Start runs, so Pos and
 * IsNoneTile must be set after the object is created and before its first frame. An empty cell
 * (IsNoneTile) hides its tile sprite and turns on corner overlays where a corner is surrounded by
 * filled cells. A filled cell swaps its sprite for a corner, special or round version, then flips
 * or rotates it to face its open sides.
 */
using UnityEngine;

public class BlockTile : MonoBehaviour {

    /// <summary>
    /// Corner overlays for an empty cell. Start turns one on only when both edge neighbours and the
    /// diagonal neighbour at that corner are filled.
    /// </summary>
    public GameObject bottomRightAddAngel;
    public GameObject bottomLeftAddAngel;
    public GameObject topLeftAddAngel;
    public GameObject topRightAddAngel;

    /// <summary>
    /// Child object whose SpriteRenderer, scale and rotation Start rewrites. It is hidden entirely
    /// when the cell is empty.
    /// </summary>
    public GameObject tileSp;
    public Sprite tileAngelSp;
    public Sprite tileAngelSepcialSp;
    public Sprite tileAngelRoundSp;

    private BlockPos _pos;
    public BlockPos Pos
    {
        set { _pos = value; }
        get { return _pos; }
    }

    private GameController _gameController;

    private bool _isNoneTile;
    public bool IsNoneTile
    {
        get { return _isNoneTile; }

        set
        {
            _isNoneTile = value;

            // Marking a cell empty hides its sprite and enables its collider. Setting the flag
            // back to false restores neither.
            if (_isNoneTile)
            {
                tileSp.SetActive(false);
                GetComponent<BoxCollider2D>().enabled = true;
            }
        }
    }

    void Start()
    {
        // Neighbour lookups treat column as x and row as y, so row + 1 is the cell called top here
        // and column + 1 the one called right.
        bool hadTopTile = _gameController.IsTileHadAt(_pos.column, _pos.row + 1);
        bool hadTopLeftTile = _gameController.IsTileHadAt(_pos.column - 1, _pos.row + 1);
        bool hadTopRightTile = _gameController.IsTileHadAt(_pos.column + 1, _pos.row + 1);

        bool hadRightTile = _gameController.IsTileHadAt(_pos.column + 1, _pos.row);

        bool hadDownTile = _gameController.IsTileHadAt(_pos.column, _pos.row - 1);
        bool hadDownLeftTile = _gameController.IsTileHadAt(_pos.column - 1, _pos.row - 1);
        bool hadDownRightTile = _gameController.IsTileHadAt(_pos.column + 1, _pos.row - 1);

        bool hadLeftTile = _gameController.IsTileHadAt(_pos.column - 1, _pos.row);

        // Example: with top, right and top-right filled, only topRightAddAngel is shown. If the
        // top-right diagonal is missing, that overlay stays off.
        if (_isNoneTile)
        {
            if (hadTopTile)
            {
                if (hadRightTile && hadTopRightTile)
                {
                    topRightAddAngel.SetActive(true);
                }
                if (hadLeftTile && hadTopLeftTile)
                {
                    topLeftAddAngel.SetActive(true);
                }
            }

            if (hadDownTile)
            {
                if (hadRightTile && hadDownRightTile)
                {
                    bottomRightAddAngel.SetActive(true);
                }
                if (hadLeftTile && hadDownLeftTile)
                {
                    bottomLeftAddAngel.SetActive(true);
                }
            }
        }
        else
        {
            // Bottom edge open: one open side picks the corner sprite, mirrored in x when the open
            // side is the right. Both sides open picks the special sprite.
            if (!hadDownTile)
            {
                bool downLeftHadNone = false;
                bool downRightHadNone = false;

                if (!hadLeftTile)
                {
                    downLeftHadNone = true;
                }
                if (!hadRightTile)
                {
                    downRightHadNone = true;
                }

                if (downLeftHadNone && downRightHadNone)
                {
                    tileSp.GetComponent<SpriteRenderer>().sprite = tileAngelSepcialSp;
                }
                else if (downLeftHadNone || downRightHadNone)
                {
                    tileSp.GetComponent<SpriteRenderer>().sprite = tileAngelSp;
                    if (downRightHadNone)
                    {
                        tileSp.transform.localScale = new Vector2(-1f, 1f);
                    }
                }
            }

            // When the top is open and a side is open, this block's sprite and scale replace
            // whatever the bottom block chose.
            if (!hadTopTile)
            {
                bool topLeftHadNone = false;
                bool topRightHadNone = false;

                if (!hadLeftTile)
                {
                    topLeftHadNone = true;
                }
                if (!hadRightTile)
                {
                    topRightHadNone = true;
                }

                if (topLeftHadNone && topRightHadNone)
                {
                    tileSp.GetComponent<SpriteRenderer>().sprite = tileAngelSepcialSp;
                    // Scale (1, -1) mirrors the special sprite vertically compared with the
                    // bottom-edge case, which leaves scale untouched.
                    tileSp.transform.localScale = new Vector2(1f, -1f);
                }
                else if (topLeftHadNone || topRightHadNone)
                {
                    tileSp.GetComponent<SpriteRenderer>().sprite = tileAngelSp;
                    if (topLeftHadNone)
                    {
                        tileSp.transform.localScale = new Vector2(1f, -1f);
                    }
                    else
                    {
                        tileSp.transform.localScale = new Vector2(-1f, -1f);
                    }
                }

                // This sits inside the open-top branch, so rightTopHadNone is always true here and
                // only the cell below decides. Example: top, right and bottom open with left
                // filled gives the special sprite turned 90 degrees.
                if (!hadRightTile)
                {
                    bool rightDownHadNone = false;
                    bool rightTopHadNone = false;
                    if (!hadDownTile)
                    {
                        rightDownHadNone = true;
                    }
                    if (!hadTopTile)
                    {
                        rightTopHadNone = true;
                    }
                    if (rightDownHadNone && rightTopHadNone)
                    {
                        tileSp.GetComponent<SpriteRenderer>().sprite = tileAngelSepcialSp;
                        tileSp.transform.localScale = new Vector2(1f, 1f);
                        tileSp.transform.rotation = Quaternion.Euler(0, 0, 90f);
                    }
                }

                // Mirror of the right case. Top, left and bottom open with right filled gives the
                // special sprite turned -90 degrees.
                if (!hadLeftTile)
                {
                    bool leftDownHadNone = false;
                    bool leftTopHadNone = false;
                    if (!hadDownTile)
                    {
                        leftDownHadNone = true;
                    }
                    if (!hadTopTile)
                    {
                        leftTopHadNone = true;
                    }
                    if (leftDownHadNone && leftTopHadNone)
                    {
                        tileSp.GetComponent<SpriteRenderer>().sprite = tileAngelSepcialSp;
                        tileSp.transform.localScale = new Vector2(1f, 1f);
                        tileSp.transform.rotation = Quaternion.Euler(0, 0, -90f);
                    }
                }

                // All four sides open overrides every earlier sprite choice with the round sprite.
                // The scale and -90 rotation set by the left case stay applied.
                if (!hadRightTile && !hadLeftTile && !hadTopTile && !hadDownTile)
                {
                    tileSp.GetComponent<SpriteRenderer>().sprite = tileAngelRoundSp;
                }
            }
        }
    }

    /// <summary>
    /// Runs before Start, so the controller is ready for the neighbour checks.
    /// </summary>
    void Awake()
    {
        _gameController = GameData.Instance.GameController;
    }
}
