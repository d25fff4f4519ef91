/*
 * Lays out cage cells in an NGUI grid for three uses: the cage list with buy and lock slots
 * (InitView), an edit mode that marks the default cage (InitEditView), and a picker for moving a
 * bird or item to another cage (InitSwitchCageView). Cells are instantiated from cageCellPrefab
 * under gridView and kept in cageCells. InitView builds them once and reuses them, while
 * InitSwitchCageView destroys and rebuilds them on each call and sizes the background to the
 * number of owned cages. Each init pass clears a cell's click handlers before adding the one for
 * its current role. Hide disables the cells' colliders and OnTweenComplete turns them back on.
 */
using System.Collections.Generic;
using data;
using UnityEngine;
using util;

public class CagesDialog : Dialog
{
    /// <summary>
    /// Grid columns and the visible row limit used by ChnangePanelSize; past maxLines rows the
    /// background stops growing and the scroll area is switched on.
    /// </summary>
    public const int cellsPerLine = 4;
    public const int maxLines = 4;
    private static readonly string CAGE_NORMAL = "cage_normal";
    private static readonly string CAGE_PLUS = "cage_plus";
    private static readonly string CAGE_NORMAL_SELECTED = "cage_normal_selected";
    private static readonly string CAGE_DEFAULT_BG_ACTIVE = "defaultBtnActivated";
    private static readonly string CAGE_DEFAULT_BG_DEACTIVE = "defaultBtnDeactivated";
    private static readonly string CAGE_LOCK = "cage_lock";

    /// <summary>
    /// Static, so it can be read through the class without a dialog instance; InitSwitchCageView
    /// sets it on every call.
    /// </summary>
    public static string userBirdId { get; set; }
    
    public UILabel title;
    public GameObject gridView;
    private UIGrid uiGrid;
    public GameObject cageCellPrefab;
    public UIPanel cageScrollView;
    public UIWidget background;
    public GameObject switchScrollArea;
    /// <summary>
    /// Background size captured on the first switch view, before any resizing; ChnangePanelSize
    /// derives all its margins from it.
    /// </summary>
    private Vector2 backDefaultSize;
    private CageCell cageCell;
    private IList<CageCell> cageCells = new List<CageCell>();
    /// <summary>
    /// True until CreateCageCells runs; InitView uses it to build the cells only once, and
    /// InitSwitchCageView uses it to capture backDefaultSize only once.
    /// </summary>
    private bool firstTime = true;
    /// <summary>
    /// Sentinel meaning no earlier touch sample, so the first drag step after OnTouchUp scrolls by
    /// zero.
    /// </summary>
    private float lastY = float.MaxValue;

    public UIButton editBtn;
    public Camera uiCamera;
    public UILabel editDesc;
    private bool isEditMode;

    public bool isCageDialog;
    
    private void Start()
    {
    }

    /// <summary>
    /// Appends cagesCount new cells under gridView and caches the UIGrid. It does not remove
    /// existing cells, so a rebuild must call ClearView first.
    /// </summary>
    public void CreateCageCells(int cagesCount)
    {
        uiGrid = gridView.GetComponent<UIGrid>();

        for (int i = 0; i < cagesCount; i++)
        { 
            cageCells.Add(NGUITools.AddChild(gridView, cageCellPrefab).GetComponent<CageCell>());
        }

        firstTime = false;
    }
    
    public override void Show()
    {
        base.Show();

        if (isCageDialog)
        {
            // The edit button shows once the player's level reaches showEditCageLevel; level 5
            // with a threshold of 5 shows it.
            if (DataManager.GetInstanse().userData.level >= DataManager.GetInstanse().userData.configData.showEditCageLevel)
            {
                editBtn.gameObject.SetActive(true);
            }
            else 
            {
                editBtn.gameObject.SetActive(false);   
            }

            editDesc.gameObject.SetActive(false);

            // Toggle: the first tap calls InitEditView with editMode false, which shows the
            // default-cage backgrounds. The next tap passes true, and InitEditView itself hides
            // them, hides editDesc and clears isEditMode, which is why this branch does not reset
            // the flag.
            EventDelegate.Add(editBtn.onClick, delegate ()
            {
                if (!isEditMode)
                {
                    InitEditView(DataManager.GetInstanse().userData.cages, DataManager.GetInstanse().userData.level, DataManager.GetInstanse().userData.curCage, DataManager.GetInstanse().userData.configData.cagesConfig.Count, isEditMode);
                    editDesc.gameObject.SetActive(true);
                    isEditMode = true;
                }
                else
                { 
                    InitEditView(DataManager.GetInstanse().userData.cages, DataManager.GetInstanse().userData.level, DataManager.GetInstanse().userData.curCage, DataManager.GetInstanse().userData.configData.cagesConfig.Count, isEditMode);
                }
            });
        }

        // Scrolls back to the start each time the dialog opens.
        cageScrollView.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Configures every existing cell: indices below cagesData.Count are owned cages and the rest
    /// are lock or buy slots. cagesConfig is indexed by cell position, so it needs at least as many
    /// entries as there are cells.
    /// </summary>
    public void InitView(IList<CageData> cagesData, bool showAddLock, int userLevel, int cageIndex, int cagesCount)
    {
        if (firstTime)
        {
            CreateCageCells(cagesCount);
        }

        var len = cagesData.Count;
        var cagesConfig = DataManager.GetInstanse().userData.configData.cagesConfig;

        for (var i = 0; i < cageCells.Count; i++)
        {
            cageCells[i].gameObject.SetActive(true);
            cageCell = cageCells[i];

            // Clearing first keeps handlers from piling up when InitView runs again on the same
            // reused cells.
            cageCell.transform.GetComponent<UIButton>().onClick.Clear();

            // Every unowned cell gets the index of the next cage to buy: with 3 owned cages and 6
            // cells, cells 3, 4 and 5 all get index 3.
            cageCell.index = (i < len ? i : len);

            var config = cagesConfig[i];
            
            if (i < len)
            {
                cageCell.LockedLevel.enabled = false;
                cageCell.BirdCount.enabled = true;
                
                var cageData = cagesData[i];
                cageCell.cageData = cageData;
                cageCell.setBirdCount(cageData.getBirdCount());

                // The current cage gets the selected sprite and no click handler, so tapping it
                // does nothing; other owned cages switch to their cage.
                if (i == cageIndex)
                {
                    cageCell.cageBtn.normalSprite = CAGE_NORMAL_SELECTED;
                }
                else
                {
                    cageCell.cageBtn.normalSprite = CAGE_NORMAL;

                    EventDelegate.Add(cageCell.GetComponent<UIButton>().onClick, cageCell.SwitchCageOnClick);
                }

                cageCell.setCageName(cageData.name);
                cageCell.LockedLevel.enabled = true;
            }
            else
            {
                cageCell.LockedLevel.enabled = true;
                cageCell.BirdCount.enabled = false;

                if (showAddLock)
                {
                    cageCell.cagesConfig = config;
                    var level = config.level;

                    // Slots whose own configured level is above the player's show the lock and the
                    // required level; reachable slots show the plus sprite.
                    if (userLevel < level)
                    {
                        cageCell.setLockedLevel(level);
                        cageCell.level = level;
                        cageCell.cageBtn.normalSprite = CAGE_LOCK;
                    }
                    else
                    {
                        cageCell.cageBtn.normalSprite = CAGE_PLUS;
                        // The price comes from cagesConfig[len], the next cage in order, not from
                        // this slot's own config, so every reachable plus slot shows the same
                        // price.
                        cageCell.price = cagesConfig[len].price;
                        cageCell.LockedLevel.enabled = false;
                        cageCell.BirdCount.enabled = false;
                    }
                }
                else
                {
                    // With showAddLock false, only the CageCell component is disabled; the game
                    // object stays active and still gets the ShowDialog handler below.
                    cageCell.enabled = false;
                }

                EventDelegate.Add(cageCell.GetComponent<UIButton>().onClick, cageCell.ShowDialog);
            }

            cageCell.initCageCell();
        }

        uiGrid.Reposition();
    }

    /// <summary>
    /// Reuses the cells built by InitView, so cageCells must already exist. For owned cages it
    /// marks the current cage with the active default background and, on every cage except index 0,
    /// shows a set-default button wired to SetDefaultCage.
    /// </summary>
    public void InitEditView(IList<CageData> cagesData, int userLevel, int cageIndex, int cagesCount, bool editMode)
    {
        var len = cagesData.Count;
        var cagesConfig = DataManager.GetInstanse().userData.configData.cagesConfig;

        for (var i = 0; i < cageCells.Count; i++)
        {
            cageCells[i].gameObject.SetActive(true);
            cageCell = cageCells[i];

            cageCell.setDefaultBtn.transform.GetComponent<UIButton>().onClick.Clear();

            cageCell.index = (i < len ? i : len);

            var config = cagesConfig[i];

            if (i < len)
            {
                if (i == cageIndex)
                {
                    cageCell.defaultBtnBg.spriteName = CAGE_DEFAULT_BG_ACTIVE;
                }
                else
                {
                    cageCell.defaultBtnBg.spriteName = CAGE_DEFAULT_BG_DEACTIVE;
                }

                cageCell.LockedLevel.enabled = false;
                cageCell.BirdCount.enabled = true;
                
                var cageData = cagesData[i];
                cageCell.cageData = cageData;
                cageCell.setBirdCount(cageData.getBirdCount());

                // Cage 0 never gets a set-default button.
                if (i != 0)
                {
                    cageCell.setDefaultBtn.gameObject.SetActive(true);
                    
                    EventDelegate.Add(cageCell.setDefaultBtn.GetComponent<UIButton>().onClick, cageCell.SetDefaultCage);
                }
                
                cageCell.setCageName(cageData.name);
                cageCell.LockedLevel.enabled = true;
            }
            
            // editMode true closes edit mode: the backgrounds and editDesc are hidden and
            // isEditMode is cleared. false only shows the backgrounds, and the caller sets the
            // flag.
            if (editMode)
            {
                cageCell.defaultBtnBg.gameObject.SetActive(false); 
                editDesc.gameObject.SetActive(false);
                isEditMode = false;
            }
            else
            {
                cageCell.defaultBtnBg.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Rebuilds the grid from scratch for a move. It resets the scroll offset and position,
    /// destroys the old cells, creates cagesCount new ones and sizes the background to the owned
    /// cages. Owned cages other than cageIndex get one handler chosen by mode: friend mode first,
    /// then bird switching, with item switching as the fallback. Slots past the owned count are
    /// left blank.
    /// </summary>
    public void InitSwitchCageView(IList<CageData> cagesData, int cageIndex, string userBirdId, int cagesCount, bool isBirdSwitch, bool isFriendMode)
    {
        cageScrollView.clipOffset = Vector2.zero;
        cageScrollView.transform.localPosition = Vector3.zero;

        ClearView();

        // Must run before CreateCageCells, which clears firstTime, so the saved size is the one
        // from before ChnangePanelSize first changes it.
        if (firstTime)
        {
            backDefaultSize = new Vector2(background.width, background.height);
        }
        
        CreateCageCells(cagesCount);
        
        var len = cagesData.Count;
        
        // Needs at least one cell, since ChnangePanelSize measures cageCells[0].
        ChnangePanelSize(len);

        CagesDialog.userBirdId = userBirdId;
        
        for (var i = 0; i < cagesCount; i++)
        {
            cageCell = cageCells[i];
            cageCell.cageCellBg.enabled = true;         
            cageCell.transform.GetComponent<UIButton>().onClick.Clear();
            cageCell.index = (i < len ? i : len);

            if (i < len)
            {
                cageCell.LockedLevel.enabled = true;
                cageCell.BirdCount.enabled = true;
                
                var cageData = cagesData[i];
                cageCell.cageData = cageData;
                cageCell.setBirdCount(cageData.getBirdCount());
                cageCell.setCageName(cageData.name);

                if (i == cageIndex)
                {
                    cageCell.cageBtn.normalSprite = CAGE_NORMAL_SELECTED;
                }
                else
                {
                    cageCell.cageBtn.normalSprite = CAGE_NORMAL;

                    if (isFriendMode)
                    {
                        EventDelegate.Add(cageCell.GetComponent<UIButton>().onClick, cageCell.SwitchCageOnClick);
                    }
                    else if (isBirdSwitch)
                    {
                        EventDelegate.Add(cageCell.GetComponent<UIButton>().onClick, cageCell.SwitchBirdCage);
                    }
                    else
                    {
                        EventDelegate.Add(cageCell.GetComponent<UIButton>().onClick, cageCell.SwitchItemCage);
                    }
                }
            }
            else
            {
                // Empty slots hide their background and labels but keep their place in the grid,
                // so the owned cages stay in order.
                cageCell.LockedLevel.enabled = false;
                cageCell.BirdCount.enabled = false;
                cageCell.cageCellBg.enabled = false;
            }

            cageCell.initCageCell();
        }

        uiGrid.Reposition();
    }

    /// <summary>
    /// Destroys count objects found by the name Unity gives clones of the CageCell prefab, one
    /// lookup per pass; with count 0 nothing happens.
    /// </summary>
    public void DeleteCageCellPrefabs(int count)
    {
        while (count != 0)
        {
            var birdsRoom = GameObject.Find("CageCell(Clone)");
            Object.DestroyImmediate(birdsRoom, true);
            count--;
        }
    }

    /// <summary>
    /// Fits the background to count cells, with margins equal to the default size minus four cells.
    /// With a default of 800x700 and grid cells of 180x160, defWidth is 80 and defHeight 60. For 3
    /// cages the background is 80+3*180 = 620 wide and 60+160+15 = 235 high. For 10 cages lines is
    /// 3, giving 800 wide and 60+480+15 = 555 high. For 20 cages lines is 5, over maxLines, so the
    /// scroll area is enabled and the height stays 715.
    /// </summary>
    public void ChnangePanelSize(int count)
    {    
        cageCell = cageCells[0];
        var cellWidth = cageCell.cageCellBg.width;
        var cellHeight = cageCell.cageCellBg.height;

        var uiCellWidth = (int)uiGrid.cellWidth;
        var uiCellHeight = (int)uiGrid.cellHeight;
            
        var width = uiCellWidth - cellWidth;
        var height = uiCellHeight - cellHeight;
            
        var defWidth = (int)backDefaultSize.x - cellsPerLine * uiCellWidth;
        var defHeight = (int)backDefaultSize.y - cellsPerLine * uiCellHeight;

        if (count <= cellsPerLine)
        {
            background.width = defWidth + count * uiCellWidth;
            background.height = defHeight + uiCellHeight + 15;
        }
        else
        {
            // Ceiling division: 9 cages give 2 full lines plus a remainder, so 3 lines.
            var lines = (count % cellsPerLine != 0 ? count / cellsPerLine + 1 : count / cellsPerLine);
            background.width = (int)backDefaultSize.x;

            if (lines <= maxLines)
            {
                background.height = defHeight + lines * uiCellHeight + 15;
            }
            else 
            {
                switchScrollArea.SetActive(true);
                background.height = (int)backDefaultSize.y + 15;
            }
        }

        // Places the first cell half a cell in from the top-left corner of the resized background,
        // using integer division. For the 3-cage case, x is 40+90-310 = -180 and y is 117-30-80 =
        // 7.
        gridView.transform.localPosition = new Vector3(defWidth / 2 + uiCellWidth / 2 - background.width / 2, background.height / 2 - defHeight / 2 - uiCellHeight / 2);
        // Matches the collider to the new background size.
        GetComponent<BoxCollider2D>().size = new Vector2(background.width, background.height);
    }

    public void setTitle(string text)
    {
        title.text = text;
    }

    /// <summary>
    /// Scrolls the picker by how far the first touch moved vertically in world space since the last
    /// sample: moving from y 1.2 to 1.5 scrolls by 0.3. Needs at least one active touch.
    /// </summary>
    public void OnTouchDrag()
    {
        var drag = switchScrollArea.GetComponent<UIDragScrollView>();
        var touch = uiCamera.ScreenToWorldPoint(Input.touches[0].position);
        var change = (lastY == float.MaxValue ? 0 : touch.y - lastY);
        drag.scrollView.Scroll(change);
        lastY = touch.y;
    }

    /// <summary>
    /// Resets the sentinel so the next drag starts without a jump.
    /// </summary>
    public void OnTouchUp()
    {
        lastY = float.MaxValue;
    }

    /// <summary>
    /// Empties the list and destroys every child of gridView, so no cell from an earlier build
    /// stays in the grid or the list.
    /// </summary>
    public void ClearView()
    {
        cageCells.Clear();
        
        while (gridView.transform.childCount > 0)
        {
            NGUITools.Destroy(gridView.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Disables each cell's collider so cells ignore taps once closing begins, hides the
    /// set-default buttons and leaves edit mode, so the next Show starts outside it.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        for (var i = 0; i < cageCells.Count; i++)
        {
            cageCells[i].boxCollider.enabled = false;
            
            if (cageCells[i].setDefaultBtn != null)
            {
                cageCells[i].setDefaultBtn.gameObject.SetActive(false);
            }
        }

        isEditMode = false;
    }

    /// <summary>
    /// Re-enables the cell colliders that Hide turned off, once the tween completes.
    /// </summary>
    public override void OnTweenComplete()
    {
        base.OnTweenComplete();
        
        for (var i = 0; i < cageCells.Count; i++)
        {
            cageCells[i].boxCollider.enabled = true;
        }
    }
}
