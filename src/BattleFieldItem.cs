/*
 * One grid cell that holds a team, an occupying unit and a trap, and colours its sprite from the
 * palette below by team and occupancy.
 */
using UnityEngine;

/// <summary>
/// Ячейка на поле
/// </summary>
class BattleFieldItem : ExtMonoBeh
{
    private SpriteRenderer _image;

    public Team Team;
    private Color _color = Color.white;

    [SerializeField]
    public readonly Color Enemy = Helper.ColorFromInt(0xFF3000);
    [SerializeField]
    public readonly Color EnemyEmpty = Helper.ColorFromInt4(0x44);
    [SerializeField]
    public readonly Color Player = Helper.ColorFromInt(0x9CFF);
    [SerializeField]
    public readonly Color PlayerEmpty = Helper.ColorFromInt(0x66FF00);
    [SerializeField]
    public readonly Color Other = Helper.ColorFromInt4(0x00);

    private Transform _self;

    void Awake()
    {
        _image = GetComponent<SpriteRenderer>();
        _self = transform;
    }

    public Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            // The renderer is written only on an actual change; Awake must have run first.
            if (_color != value)
            {
                _color = value;
                _image.color = _color;
            }
        }
    }

    public Vector3 Position
    {
        get
        {
            return _self.position;
        }
        set
        {
            _self.position = value;
        }
    }

    private UnitView _unit;

    public UnitView Unit
    {
        get
        {
            return _unit;
        }
        set
        {
            // Setting a unit recolours the cell at once; setting a trap does not.
            _unit = value;
            ResetColor();
        }
    }

    private TrapView _trap;

    public TrapView Trap{
        get{
            return _trap;
        }
        set{
            _trap = value;
        }
    }

	public bool IsEmpty
    {
        get
        {
            return _unit == null && _trap == null;
        }
    }

    /// <summary>
    /// Enemy cells show EnemyEmpty or Enemy by occupancy, player cells show PlayerEmpty or Player,
    /// and any other team shows Other.
    /// </summary>
    public void ResetColor()
    {
        if (Team == Team.Enemy)
        {
            Color = IsEmpty ? EnemyEmpty : Enemy;
        }
        else if (Team != Team.PLayer)
        {
            Color = Other;
        }
        else
        {
            Color = IsEmpty ? PlayerEmpty : Player;
        }
    }

    /// <summary>
    /// Shows whether a dragged unit may land here: cells outside the player zone or held by another
    /// unit take EnemyEmpty, and the rest take Player. Only Unit is checked, so a cell with a trap
    /// still looks open although IsCellFree rejects it.
    /// </summary>
    public void HighlightDrag(UnitView drag)
    {
        if (Team != Team.PLayer)
        {
            Color = EnemyEmpty;
        }
        else if (Unit != null && Unit != drag)
        {
            Color = EnemyEmpty;
        }
        else
        {
            Color = Player;
        }
    }
}
