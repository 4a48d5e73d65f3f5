/*
 * Declares an empty class with no members or behavior.
 */
using UnityEngine;
using Jalvorix.Studio;

public class ExplorerPanelUtils
{
}
