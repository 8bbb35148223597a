using UnityEngine.UI;

/// <summary>
/// The ScrollRect of paged views; Pager reads its content size, direction and position to show
/// the page dots.
/// </summary>
public class ScrollerWithCloser : ScrollRect
{
}
