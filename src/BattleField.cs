/*
 * Keeps a rectangular grid of pooled cells cloned from the corner child, laid out along -x and -z
 * from it and indexed row-major as x + y*width. Each cell's team comes from per-row bit masks in
 * JSON. LoadLayers also fills the per-team lists that GetFreeItem searches, and StoreLayers writes
 * the masks back. Update polls the mouse: with a cursor child it paints cells, otherwise it drags
 * units over the ground, highlights cells, and drops the unit through StopDrag. PlaceUnit and
 * PlaceTrap bind objects to cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using utils;


class BattleField : ExtMonoBeh
{
    #region Инициализация / настройка
    /// <summary>
    /// World distance between neighbouring cell centres on both axes; GetItemByPos divides by it to
    /// map a point back to a cell.
    /// </summary>
    const float CellSize = 1.5f;

    /// <summary>
    /// Template for every pooled cell and the position of cell 0; it is hidden itself and supplies
    /// the palette in Load.
    /// </summary>
    private BattleFieldItem _corner;
    /// <summary>
    /// Editor marker; when present, Update paints cells and raycasts only the ground instead of
    /// picking units.
    /// </summary>
    private BattleFieldItem _cursor;

    private int _width;
    private int _height;

    /// <summary>
    /// All cells in row-major order; neighbour checks use +1 for the cell to the right and +_width
    /// for the next row.
    /// </summary>
    private readonly List<BattleFieldItem> _pool = new List<BattleFieldItem>();
    /// <summary>
    /// Cells of each team, rebuilt by LoadLayers; every cell lands in exactly one of the three
    /// lists.
    /// </summary>
    private readonly List<BattleFieldItem> _poolPlayer = new List<BattleFieldItem>();
    private readonly List<BattleFieldItem> _poolEnemy = new List<BattleFieldItem>();
    private readonly List<BattleFieldItem> _poolNoman = new List<BattleFieldItem>();

    private Collider _ground;

    /// <summary>
    /// Index of the cell the dragged unit started on, or -1 when no drag is active.
    /// </summary>
    private int _dragFrom = -1;
    /// <summary>
    /// Scratch list that BuildCells overwrites and that IsCellFree and PlaceUnit read right after.
    /// </summary>
    private readonly List<BattleFieldItem> _squre = new List<BattleFieldItem>(4*4*4);

    private PaintMode _paintMode;

    private Color[] _paintColors;

    private bool _mouseDown;

    private BattleCamera _camera;

    private UnitView _dragUnit;

    private BattleFieldItem _lastCell;

    private int _highlightCell = -1;

    private void Awake()
    {
        _corner = GetChild<BattleFieldItem>("corner");
        _cursor = GetChild<BattleFieldItem>("cursor");
        _corner.Visible = false;
        var bcamera = Camera.main.GetComponent<BattleCamera>();
        if (bcamera != null)
        {
            _ground = bcamera.Ground;
        }
    }

    public void Setup(Color[] colors)
    {
        _paintColors = colors;
        Resize(20,20);
    }

    public void Resize(int w, int h)
    {
        var json = new JSONClass();
        // Current masks are saved before the pool changes size and reloaded after, so painted
        // cells keep their coordinates. On the first call the grid is 0 by 0, so nothing is
        // stored.
        StoreLayers(json);
        _width = w;
        _height = h;
        _pool.ResizePool(_corner, _width * _height);
        for (int i = 0; i < _height; ++i)
        {
            for (int j = 0; j < _width; ++j)
            {
                // Cell (j, i) sits j*1.5 units along -x and i*1.5 along -z from the corner; cell
                // 21 on a 20-wide grid, which is (1, 1), lands at corner + (-1.5, 0, -1.5).
                _pool[j + _width*i].Position = _corner.Position + new Vector3(-CellSize*j, 0, -CellSize*i);
            }
        }
        LoadLayers(json);
    }

    public bool MouseDown
    {
        set
        {
            // Releasing the mouse during a drag drops the unit through StopDrag before the flag
            // clears.
            if (_dragUnit != null && !value)
            {
                StopDrag();
            }
            _mouseDown = value;
        }
    }

    /// <summary>
    /// Fills _squre with the size-by-size square that grows from idx toward higher x and y, one
    /// L-shaped shell per step. Shell s adds column x+s for rows y..y+s, and row y+s for columns
    /// x..x+s-1, clipped to the grid. For size 2 this gives idx, idx+1, idx+1+_width and
    /// idx+_width; size 1 gives idx alone. The list is cleared only at step 0.
    /// </summary>
    private void BuildCells(int idx, int step, int size)
    {
        if (step == 0)
        {
            _squre.Clear();
        }
        var x = idx % _width;
        var y = idx / _width;
        if (x + step < _width)
        {
            for (int i = 0; i < step + 1; ++i)
            {
                if (y + i >= _height)
                {
                    break;
                }
                _squre.Add(_pool[idx + step + i * _width]);
            }
        }
        if (y + step < _height)
        {
            for (int i = 0; i < step; ++i)
            {
                if (x + i >= _width)
                {
                    break;
                }
                _squre.Add(_pool[idx + step * _width + i]);
            }
        }
        if (step + 1 < size)
        {
            BuildCells(idx, step + 1, size);
        }
    }

    /// <summary>
    /// Moves the drag highlight to cell and restores the old one. It does nothing without a dragged
    /// unit, so StopDrag calls it before clearing _dragUnit. For any unit size above 1 it colours
    /// the 2×2 block to the right of and below the cell, skipping neighbours past the edge.
    /// </summary>
    private void SetLastCell(BattleFieldItem cell)
    {
        if (_lastCell == cell)
        {
            return;
        }
        if (_dragUnit == null)
        {
            return;
        }
        if (_lastCell != null)
        {
            _lastCell.ResetColor();
            if (_dragUnit.Size > 1)
            {
                var idx2 = _pool.IndexOf(_lastCell);
                var x2 = idx2 % _width;
                var y2 = idx2 / _width;
                if (x2 + 1 < _width)
                {
                    _pool[idx2 + 1].ResetColor();
                }
                if (y2 + 1 < _height)
                {
                    _pool[idx2 + _width].ResetColor();
                    if (x2 + 1 < _width)
                    {
                        _pool[idx2 + 1 + _width].ResetColor();
                    }
                }
            }
        }
        _lastCell = cell;
        if (_lastCell != null)
        {
            _lastCell.HighlightDrag(_dragUnit);
            if (_dragUnit.Size > 1)
            {
                var idx2 = _pool.IndexOf(_lastCell);
                var x2 = idx2 % _width;
                var y2 = idx2 / _width;
                if (x2 + 1 < _width)
                {
                    _pool[idx2 + 1].HighlightDrag(_dragUnit);
                }
                if (y2 + 1 < _height)
                {
                    _pool[idx2 + _width].HighlightDrag(_dragUnit);
                    if (x2 + 1 < _width)
                    {
                        _pool[idx2 + 1 + _width].HighlightDrag(_dragUnit);
                    }
                }
            }
        }
    }
    #endregion

    #region Обработка ввода
    void Update()
    {
        if (_camera == null)
        {
            _camera = Camera.main.GetComponent<BattleCamera>();
        }
        if (_camera == null)
        {
            return;
        }

        // Holding Space in the editor hands the mouse to the camera and suspends painting; after
        // release, camera dragging stays on only when no paint mode is set.
        bool skip = false;
        if (_cursor != null)
        {
            skip = Input.GetKey(KeyCode.Space);
            if (skip)
            {
                _camera.DragEnabled = true;
            }
            else if (_camera.DragEnabled)
            {
                _camera.DragEnabled = _paintMode == PaintMode.None;
            }
        }

        if (_cursor != null || _mouseDown)
        {
            RaycastHit hit;
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            bool raycasted = false;
            // Without a drag or a cursor, any collider can be hit, so a unit can be picked. Once
            // dragging, or in the editor, only the ground collider is tested, which gives a point
            // on the field.
            if (_dragUnit == null && _cursor == null)
            {
                raycasted = Physics.Raycast(ray, out hit, 3000);
            }
            else
            {
                raycasted = _ground.Raycast(ray, out hit, 3000);
            }
            
            if (raycasted)
            {
                // A unit can be picked up only when none is being dragged; StartDrag also makes
                // later frames raycast the ground.
                var unit = _dragUnit == null ? hit.collider.gameObject.GetComponent<UnitView>() : null;
                if (unit != null && unit.CanDrag)
                {
                    StartDrag(unit);
                }
                var item = GetItemByPos(hit.point);
                if (item != null)
                {
                    SetLastCell(item);
                }
                if (_cursor != null)
                {
                    if (item != null)
                    {
                        _cursor.Visible = true;
                        _cursor.Position = item.Position;
                        if (_mouseDown && _paintMode != PaintMode.None && !skip)
                        {
                            item.Color = _paintColors[(int)_paintMode];
                        }

                    }
                    else
                    {
                        _cursor.Visible = false;
                    }
                }
                else
                {
                    // Outside the editor the dragged unit follows the ground point freely; it
                    // snaps to cells only in StopDrag.
                    if (_dragUnit != null)
                    {
                        _dragUnit.Position = hit.point;
                    }
                }
            }
        }

        // Release is detected by polling button 0 while _mouseDown is set; the setter then ends
        // any drag.
        if (_mouseDown && !Input.GetMouseButton(0))
        {
            MouseDown = false;
        }
    }

    /// <summary>
    /// Maps a world point to the nearest cell by its distance from the corner along -x and -z in
    /// cell units. A point 3 units past the corner along -x, at the corner's z, gives column 2, row
    /// 0; points off the grid give null.
    /// </summary>
    private BattleFieldItem GetItemByPos(Vector3 pos)
    {
        var xid = Helper.RoundToInt((_corner.Position.x - pos.x)/CellSize);
        if (xid < 0 || xid >= _width)
        {
            return null;
        }
        var yid = Helper.RoundToInt((_corner.Position.z - pos.z)/CellSize);
        if (yid < 0 || yid >= _height)
        {
            return null;
        }
        return _pool[xid + yid*_width];
    }
    #endregion

    #region Рисование
    public void SetPaintMode(PaintMode mode)
    {
        _paintMode = mode;
        if (_camera != null)
        {
            _camera.DragEnabled = _paintMode == PaintMode.None;
        }
    }

    /// <summary>
    /// Resets the palette from the corner's own colours and loads the spawns text asset once into
    /// _spawns, falling back to an empty object when the asset is missing or parses to null. It
    /// then applies the named layout.
    /// </summary>
    public void Load(string spawnName)
    {
        if(BuildSettings.UseBundles || DataLoader.WebGl) {
            Helper.HackBundleMaterials(gameObject);
        }
        _paintColors = new Color[4];
        _paintColors[(int)PaintMode.Player] = _corner.PlayerEmpty;
        _paintColors[(int)PaintMode.Enemy] = _corner.EnemyEmpty;
        _paintColors[(int)PaintMode.Noman] = _corner.Other;

        if (_spawns == null)
        {
            var spawns = Resources.Load<TextAsset>("spawns");
            _spawns = spawns != null ? JSON.Parse(spawns.text) : new JSONClass();
            if (_spawns == null)
            {
                _spawns = new JSONClass();
            }
        }
        Load(_spawns[spawnName]);
    }

    private utils.JSONNode _spawns;

    public void Load(JSONNode layers)
    {
        // Resize reloads the old masks into the new size, then LoadLayers overwrites every cell
        // from the given layers; width and height default to 20.
        Resize(layers.GetInt("w", 20), layers.GetInt("h", 20));
        LoadLayers(layers);
    }

    private void LoadLayers(JSONNode layers)
    {
        _poolPlayer.Clear();
        _poolEnemy.Clear();
        _poolNoman.Clear();

        // -1, with every bit set, is the player default and 0 is the enemy default. In the loop a
        // player bit takes precedence over an enemy bit, and a cell with neither bit is neutral.
        var playerLayers = layers.GetLongArray("player", -1, _height);
        var enemyLayers = layers.GetLongArray("enemy", 0, _height);

        for (int j = 0; j < _height; ++j)
        {
            long pLayer = playerLayers[j];
            long eLayer = enemyLayers[j];
            for (int i = 0; i < _width; ++i)
            {
                // Column i is bit i of the row mask; 1 << i is an int shift, so the scheme covers
                // at most 32 columns.
                if ((pLayer & (1 << i)) != 0)
                {
                    _pool[i + j*_width].Color = _paintColors[(int)PaintMode.Player];
                    _pool[i + j * _width].Team = Team.PLayer;
                    _poolPlayer.Add(_pool[i + j*_width]);
                }
                else if ((eLayer & (1 << i)) != 0)
                {
                    _pool[i + j * _width].Color = _paintColors[(int)PaintMode.Enemy];
                    _pool[i + j * _width].Team = Team.Enemy;
                    _poolEnemy.Add(_pool[i + j * _width]);
                }
                else
                {
                    _pool[i + j*_width].Color = _paintColors[(int)PaintMode.Noman];
                    _pool[i + j * _width].Team = Team.Neutral;
                    _poolNoman.Add(_pool[i + j * _width]);
                }
            }
        }
    }

    public void Save(JSONNode data)
    {
        StoreLayers(data);
        data.Add("w", _width);
        data.Add("h", _height);
    }

    /// <summary>
    /// Membership is read from each cell's current Color, not its Team, so only cells showing
    /// exactly a paint colour are recorded; each row's mask is written as a decimal string.
    /// </summary>
    private void StoreLayers(JSONNode layers)
    {
        var pLayers = new JSONArray();
        var eLayers = new JSONArray();

        for (int j = 0; j < _height; ++j)
        {
            long pLayer = 0;
            long eLayer = 0;
            for (int i = 0; i < _width; ++i)
            {
                if (_pool[i + j*_width].Color == _paintColors[(int)PaintMode.Player])
                {
                    pLayer += (1 << i);
                }
                if (_pool[i + j * _width].Color == _paintColors[(int)PaintMode.Enemy])
                {
                    eLayer += (1 << i);
                }
            }
            pLayers.Add(pLayer.ToString());
            eLayers.Add(eLayer.ToString());
        }
        layers.Add("player", pLayers);
        layers.Add("enemy", eLayers);
    }
    #endregion


    /// <summary>
    /// Checks whether a unit of size cells can stand with its square growing from idx. Size 1 needs
    /// only an empty cell. Larger sizes need the 2×2 block inside the grid, with its three other
    /// cells of the given team and empty. Sizes 9, 16 and 25 then need every in-grid cell of the
    /// full square to be empty; square cells clipped off the grid are not counted. The team of idx
    /// itself is checked only by IsPlayerCellFree.
    /// </summary>
    public bool IsCellFree(int idx, Team team, int size)
    {
        // нужна ячейка по индексу
        if (!_pool[idx].IsEmpty)
        {
            return false;
        }
        if (size == 1)
        {
            return true;
        }

        var x = idx%_width;
        var y = idx/_width;
        if (x + 1 >= _width)
        {
            return false;
        }
        if (y + 1 >= _height)
        {
            return false;
        }
        if (_pool[idx + 1].Team != team || _pool[idx + _width].Team != team || _pool[idx + 1 + _width].Team != team)
        {
            return false;
        }

        if (!_pool[idx + 1].IsEmpty || !_pool[idx + _width].IsEmpty || !_pool[idx + 1 + _width].IsEmpty)
        {
            return false;
        }
        if (size == 4)
        {
            return true;
        }

        // Cell counts become side lengths for BuildCells, so 9 becomes a 3×3 square.
        switch (size)
        {
            case 9:
                size = 3; break;
            case 16:
                size = 4; break;
            case 25:
                size = 5; break;
        }

        BuildCells(idx, 0, size);
        for (int i = 0; i < _squre.Count; ++i)
        {
            if (!_squre[i].IsEmpty)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Starts at a random cell of the team's list and walks the list once in a circle, returning
    /// the first cell where IsCellFree holds; with 5 cells and start 3 it tries 3, 4, 0, 1, 2. With
    /// no fit it retries the neutral list, and the neutral list returns null.
    /// </summary>
    public BattleFieldItem GetFreeItem(Team team, int size)
    {
        var pool = team == Team.PLayer ? _poolPlayer : team == Team.Enemy ? _poolEnemy : _poolNoman;
        if(pool.Count > 0)
        {
            int start = UnityEngine.Random.Range(0, pool.Count);
            if (pool[start].IsEmpty)
            {
                if (IsCellFree(_pool.IndexOf(pool[start]), team, size))
                {
                    return pool[start];
                }
            }
            int j = (start + 1) % pool.Count;
            while(j != start)
            {
                if (IsCellFree(_pool.IndexOf(pool[j]), team, size))
                {
                    return pool[j];
                }
                j = (j + 1) % pool.Count;
            }
        }
        return team != Team.Neutral
            ? GetFreeItem(Team.Neutral, size)
            : null;
    }

    /// <summary>
    /// A missing cell yields 0, the same as cell 0 itself.
    /// </summary>
    public int GetFreeItemIdx(Team team, int size)
    {
        var item = GetFreeItem(team, size);
        return item == null ? 0 : _pool.IndexOf(item);
    }

    /// <summary>
    /// The lowest index holding the unit is the corner BuildCells grows from, so it can be passed
    /// back to PlaceUnit; -1 when the unit is not on the grid.
    /// </summary>
    public int GetUnitItemIdx(UnitView unit)
    {
        for (int i = 0; i < _pool.Count; ++i) {
            if(_pool[i].Unit == unit) {
                return i;
            }
        }
        return -1;
    }

    public bool NeedStorePosition { get; private set; }

    /// <summary>
    /// Marks the mouse as down so Update keeps tracking the drag through the ground ray, and turns
    /// camera dragging off until StopDrag.
    /// </summary>
    public void StartDrag(UnitView unit)
    {
        NeedStorePosition = true;
        _mouseDown = true;
        _camera.DragEnabled = false;
        _dragUnit = unit;
        _dragUnit.NowDraging = true;
        _dragFrom = GetUnitItemIdx(_dragUnit);
        _dragUnit.EnableDragging(true);
    }

    public Transform PlayerShipPlace;
    public Transform EnemyShipPlace;

    /// <summary>
    /// Any team other than the player gets the enemy ship place.
    /// </summary>
    public Transform GetShipPos(Team team)
    {
        return team == Team.PLayer ? PlayerShipPlace : EnemyShipPlace;
    }

    public int NumCells
    {
        get
        {
            return _pool.Count;
        }
    }

    public Vector3 GetPos(int idx)
    {
        return _pool[idx].Position;
    }
    
    /// <summary>
    /// For both teams, turns each unit with positive angular speed to face the nearest unit of the
    /// other side. The target's height is set to the unit's own, so only yaw changes; a unit with
    /// no opponent keeps its rotation.
    /// </summary>
    public void RotateUnits() {
        var units = BattleScreensManager.Controller.PlayerTeam.GetUnit();
        foreach (var unit in units) {
            var m = unit.Model;
            if(m.AngularSpeed <= 0) continue;
            var nearUnit = BattleScreensManager.Controller.EnemyTeam.GetNearUnit(unit.Position);
            if (nearUnit != null) {
                var targetPos = nearUnit.Position;
                targetPos.y = unit.Position.y;
                unit.View.transform.rotation = Quaternion.LookRotation(targetPos - unit.Position, Vector3.up);
            }
        }
        
        units = BattleScreensManager.Controller.EnemyTeam.GetUnit();
        foreach (var unit in units) {
            var m = unit.Model;
            if(m.AngularSpeed <= 0) continue;
            var nearUnit = BattleScreensManager.Controller.PlayerTeam.GetNearUnit(unit.Position);
            if (nearUnit != null) {
                var targetPos = nearUnit.Position;
                targetPos.y = unit.Position.y;
                unit.View.transform.rotation = Quaternion.LookRotation(targetPos - unit.Position, Vector3.up);
            }
        }
    }

    /// <summary>
    /// Binds unit to every cell of its square and centres it there. An index of -1 hides the unit,
    /// and an index past the end is clamped to the last cell. Size is a cell count mapped to a side
    /// length, so for a 2×2 square over cells at x 0 and -1.5 the unit lands at x -0.75. Earlier
    /// cells are not cleared here; StopDrag does that first through RemoveUnit.
    /// </summary>
    public void PlaceUnit(int idx, int size, UnitView unit)
    {
        if (idx == -1)
        {
            unit.gameObject.SetActive(false);
            return;
        }

        if (idx >= _pool.Count)
        {
            idx = _pool.Count - 1;
        }

        switch (size)
        {
            case 4:
                size = 2;
                break;
            case 9:
                size = 3;
                break;
            case 16:
                size = 4;
                break;
            case 25:
                size = 5;
                break;
        }
        var pos = Vector3.zero;
        BuildCells(idx, 0, size);
        for (int i = 0; i < _squre.Count; ++i)
        {
            _squre[i].Unit = unit;
            pos += _squre[i].Position;
        }
        pos /= _squre.Count;
        unit.Position = pos;

        // All units are re-aimed after each placement, since the new position can change which
        // unit is nearest.
        RotateUnits();
    }

    /// <summary>
    /// Binds a trap to idx and, for size above 1, to the 2×2 block to its right and below when that
    /// block fits; near the right or bottom edge only the first cell is bound. Size 2 centres the
    /// trap on the block's diagonal; larger sizes leave it on the first cell.
    /// </summary>
    public void PlaceTrap(int idx, int size, TrapView trap) {
        if (idx == -1)
        {
            trap.gameObject.SetActive(false);
            return;
        }

        if (idx >= _pool.Count)
        {
            idx = _pool.Count - 1;
        }

        var pos = _pool[idx].Position;
        _pool[idx].Trap = trap;
        trap.Position = pos;
        if (size > 1) {
            var x = idx%_width;
            var y = idx/_width;
            if (x + 1 >= _width)
            {
                return;
            }
            if (y + 1 >= _height)
            {
                return;
            }
            _pool[idx + 1].Trap = trap;
            _pool[idx + _width].Trap = trap;
            _pool[idx + 1 + _width].Trap = trap;
            if (size <= 2) {
                pos = (pos + _pool[idx + 1 + _width].Position)/2;
            }
        }
        trap.Position = pos;
    }

    public void RemoveUnit(UnitView unit)
    {
        for (int i = 0; i < _pool.Count; ++i)
        {
            if (_pool[i].Unit == unit)
            {
                _pool[i].Unit = null;
            }
        }
    }

    public void SetHighlightCell(int cell) {
        _highlightCell = cell;
    }

    /// <summary>
    /// Chebyshev distance in cells: on a 20-wide grid, cells 0 at (0,0) and 43 at (3,2) are 3
    /// apart.
    /// </summary>
    public int CellsDist(int cell0, int cell1) {
        var x0 = cell0 % _width;
        var x1 = cell1 % _width;
        var y0 = cell0 / _width;
        var y1 = cell1 / _width;
        return Math.Max(Math.Abs(x0 - x1), Math.Abs(y0 - y1));
    }

    private void StopDrag()
    {
        if (_dragUnit != null)
        {
            var sz = _dragUnit.Size;
            // Removing the unit first makes its own old cells count as empty in the free check.
            RemoveUnit(_dragUnit);
            // Drops on the last highlighted cell, or back on the start cell when the cursor never
            // touched a cell.
            var to = _lastCell != null ? _pool.IndexOf(_lastCell) : _dragFrom;
            if (!IsPlayerCellFree(to, sz))
            {
                // поиск поблизости
                to = FoundBestCell(to);
            }
            PlaceUnit(to, sz, _dragUnit);
            _dragUnit.EnableDragging(false);
            _dragUnit.NowDraging = false;
        }
        SetLastCell(null);
        _dragUnit = null;
        _dragFrom = -1;
        _camera.DragEnabled = true;
    }

    /// <summary>
    /// A dragged unit may land only on the player's zone, as HighlightDrag shows it.
    /// </summary>
    private bool IsPlayerCellFree(int idx, int size)
    {
        return _pool[idx].Team == Team.PLayer && IsCellFree(idx, Team.PLayer, size);
    }

    /// <summary>
    /// Searches rings of growing radius r around from, trying the row below, the row above, the
    /// column right and the column left, and returns the first free index in the player zone. It
    /// uses max(width, height) as the row stride, which matches the grid index only when the grid
    /// is square. With nothing found, the unit goes back to its start cell.
    /// </summary>
    private int FoundBestCell(int from)
    {
        var sz = _dragUnit.Size;
        var m = Math.Max(_width, _height);
        for (int r = 1; r < m; ++r)
        {
            for (int turn = 0; turn < 2*r + 1; ++turn)
            {
                var x1 = from%m;
                // Offsets alternate outward from the centre: turns 0 to 4 give 0, -1, 1, -2, 2, so
                // a ring of radius r covers offsets -r to r.
                var y1 = (turn%2 > 0 ? -turn/2 - 1 : (turn + 1)/2);
                if (x1 + y1 < 0 || x1 + y1 >= m)
                {
                    continue;
                }
                var x2 = from/m + r;
                var y2 = x1 + y1 + x2*m;
                if (y2 < 0 || y2 >= _height*_width || !IsPlayerCellFree(y2, sz))
                {
                    y1 = (turn%2 > 0 ? -turn/2 - 1 : (turn + 1)/2);
                    if (x1 + y1 < 0 || x1 + y1 >= m)
                    {
                        continue;
                    }
                    x2 = from/m - r;
                    y2 = x1 + y1 + x2*m;
                    if (y2 < 0 || y2 >= _height*_width || !IsPlayerCellFree(y2, sz))
                    {
                        x1 = from%m + r;
                        if (x1 < 0 || x1 >= m)
                        {
                            continue;
                        }
                        // x2 goes back to the start row because the earlier branches shifted it by
                        // r; the left-column branch reuses it.
                        x2 = from/m;
                        y2 = (turn%2 > 0 ? -turn/2 - 1 : (turn + 1)/2);
                        y2 = x1 + (x2 + y2)*m;
                        if (y2 < 0 || y2 >= _height*_width || !IsPlayerCellFree(y2, sz))
                        {
                            x1 = from%m - r;
                            if (x1 < 0 || x1 >= m)
                            {
                                continue;
                            }
                            y2 = (turn%2 > 0 ? -turn/2 - 1 : (turn + 1)/2);
                            y2 = x1 + (x2 + y2)*m;
                            if (y2 < 0 || y2 >= _height*_width || !IsPlayerCellFree(y2, sz))
                            {
                                continue;
                            }
                        }
                    }
                }
                return y2;
            }
        }
        return _dragFrom;
    }
}
