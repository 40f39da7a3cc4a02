using System;
using UnityEngine;

/// <summary>
/// A place for a prop on a level; a click on it is passed to Level.PropPlaceholderClick.
/// </summary>
public class PropPlaceholder : MonoBehaviour
{
    /// <summary>
    /// Its place in the level's PropPlaceholders.
    /// </summary>
    public int Index { get { return Array.IndexOf(GetComponentInParent<Level>().PropPlaceholders, this); } }

    private void OnMouseDown()
    {
        Level.ClickPropPlaceholder(this);
    }
}
