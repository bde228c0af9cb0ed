/*
 * Icon shapes numbered 0 to 2, with ShapeAll as its own value, 2.
 */
using UnityEngine;

namespace Hotfix.Standard
{
    //图标形状
    public enum XiaoDuTagShape
    {
        ShapeSquare = 0,
        ShapeCircle = 1,
        ShapeAll = 2,
    }
}
