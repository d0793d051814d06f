/*
 * Gives a pin's position in a node's local space: input pins sit 0.4 in from the left edge, output
 * pins 0.4 in from the right edge, and each pin index is one unit lower, starting at -1.25. For
 * example, output pin 2 on a node 4 wide is at (3.6, -3.25).
 */
using UnityEngine;

namespace CALLENEX.Graph
{
    public static class NodeHelper
    {
        public static Vector2 GetPinNodePosition(PinType pinType, int idx, float nodeWidth, bool withoutOffset = false)
        {
            float pinOffset = withoutOffset ? 0f : 0.4f;

            float x = pinType == PinType.In ? pinOffset : nodeWidth - pinOffset;
            float y = -1.25f - idx;
            return new Vector2(x, y);
        }
    }
}
