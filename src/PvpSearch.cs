/*
 * Screen with no behaviour of its own beyond GuiScreen's.
 */
using UnityEngine;
using utils;

class PvpSearch : GuiScreen
{
}
