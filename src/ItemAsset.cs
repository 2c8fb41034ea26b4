/*
 * Defines a placeable puzzle piece: the input/output type of each of its four sides, which sides
 * are joined inside it, and a table of animations. Puzzle reads the sides and internal connections
 * to route elements through the grid. GetIndexFor turns the elements found on an item's internal
 * connections into an index into Animations. The Test inspector button fills that table from
 * Resources sprites, choosing a base name from which sides are InputOutput.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "Item", menuName = "GGJ/Item")]
public class ItemAsset : ScriptableObject
{
    [System.Serializable]
    public struct AnimatedSprite
    {
        /// <summary>
        /// Seconds each frame stays visible before AnimatedUIImage advances.
        /// </summary>
        public float imageInterval;
        public Sprite[] spites;
    }

    [System.Serializable]
    public struct ItemInterface
    {
        public Puzzle.ElementInterface top;
        public Puzzle.ElementInterface right;
        public Puzzle.ElementInterface bottom;
        public Puzzle.ElementInterface left;

        /// <summary>
        /// Any value other than Top, Left or Bottom yields the right side.
        /// </summary>
        internal Puzzle.ElementInterface GetInterfaceOfDirection(Direction direction)
        {
            switch (direction)
            {
                case Direction.Top:
                    return this.top;
                case Direction.Left:
                    return this.left;
                case Direction.Bottom:
                    return this.bottom;
                default:
                    return this.right;
            }
        }
    }

    [System.Serializable]
    public struct InternalConnection
    {
        /// <summary>
        /// Sides linked inside the item; Puzzle lets flow pass from the side it enters to the other
        /// listed sides of the same entry.
        /// </summary>
        public Direction[] connectedInterfaces;
    }

    [SerializeField]
    private AnimatedSprite[] animations;
    public AnimatedSprite[] Animations => animations;

    /// <summary>
    /// Needs at least one animation, otherwise indexing the empty array throws.
    /// </summary>
    public AnimatedSprite DefaultSprite => Animations[0];

    [SerializeField]
    private ItemInterface itemInterface;
    public ItemInterface ItemInterfaces => itemInterface;

    [SerializeField]
    private InternalConnection[] internalConnections;
    public InternalConnection[] InternalConnections => internalConnections;

    [Button]
    public void Test()
    {
        string spriteBase = "";

        if (!IsSpecial())
        {
            int index = 0;

            if (itemInterface.bottom.inputOutputType == Puzzle.InputOutputType.InputOutput)
                index++;
            if (itemInterface.top.inputOutputType == Puzzle.InputOutputType.InputOutput)
                index++;
            if (itemInterface.left.inputOutputType == Puzzle.InputOutputType.InputOutput)
                index++;
            if (itemInterface.right.inputOutputType == Puzzle.InputOutputType.InputOutput)
                index++;

            // With three open sides the name is T plus the one closed side, e.g. a closed top
            // gives TTop.
            if (index == 3)
            {
                spriteBase = "T";
                if (itemInterface.bottom.inputOutputType != Puzzle.InputOutputType.InputOutput)
                    spriteBase += "Bottom";
                if (itemInterface.top.inputOutputType != Puzzle.InputOutputType.InputOutput)
                    spriteBase += "Top";
                if (itemInterface.left.inputOutputType != Puzzle.InputOutputType.InputOutput)
                    spriteBase += "Left";
                if (itemInterface.right.inputOutputType != Puzzle.InputOutputType.InputOutput)
                    spriteBase += "Right";
            }
            else if (index == 2)
            {
                // Pairs are tested in a fixed order and the first pair with both sides InputOutput
                // names the base.
                if (IsInOut(itemInterface.right, itemInterface.left))
                    spriteBase += "LeftRight";
                else if (IsInOut(itemInterface.top, itemInterface.bottom))
                    spriteBase += "TopDown";
                else if (IsInOut(itemInterface.top, itemInterface.right))
                    spriteBase += "TopRight";
                else if (IsInOut(itemInterface.top, itemInterface.left))
                    spriteBase += "TopLeft";
                else if (IsInOut(itemInterface.bottom, itemInterface.right))
                    spriteBase += "BottomRight";
                else if (IsInOut(itemInterface.bottom, itemInterface.left))
                    spriteBase += "BottomLeft";
            }
            else if (index == 4)
            {
                spriteBase += "TopRight";
            }
            // With fewer than two InputOutput sides no branch runs and the base name stays empty.
            Debug.Log(spriteBase);
            // One slot per pair of elements, six enum values each, matching the index built by
            // GetIndexFor.
            animations = new AnimatedSprite[6 * 6];
            Puzzle.Element[] elements = (Puzzle.Element[])System.Enum.GetValues(typeof(Puzzle.Element));
            for (int i = 0; i < elements.Length; i++)
            {
                for (int j = 0; j < elements.Length; j++)
                {
                    // Slot i + 6*j holds the pair (element i, element j), and its number is the
                    // resource suffix, e.g. i=2, j=1 gives slot 8 and loads the base name plus
                    // "8".
                    animations[i + 6 * j] = Fill(spriteBase, (i + 6 * j).ToString());
                }
            }
        }
    }

    private AnimatedSprite Fill(string baseName, string elementName)
    {
        // Tries an unnumbered sprite first; if it exists the animation has a single frame.
        Sprite res = GetResource(baseName, elementName, 0);

        Sprite[] outres;

        if (res)
            outres = new Sprite[] { res };
        else
        {
            List<Sprite> sprites = new List<Sprite>();

            int index = 1;
            // Otherwise loads numbered frames from (1) upward until the first missing one, so a
            // gap ends the sequence and no match at all gives an empty frame array.
            while (true)
            {
                Sprite resTemp = GetResource(baseName, elementName, index);
                if (!resTemp)
                    break;
                sprites.Add(resTemp);
                index++;
            }
            outres = sprites.ToArray();
        }

        return new AnimatedSprite
        {
            imageInterval = 0.3f,
            spites = outres
        };
    }

    private Sprite GetResource(string baseName, string elementName, int nr)
    {
        // Frame 0 uses the bare name; later frames append a space and the number in parentheses.
        if (nr == 0)
            return Resources.Load<Sprite>("double-filled/Double Curve Animation/" + baseName + elementName);
        return Resources.Load<Sprite>("double-filled/Double Curve Animation/" + baseName + elementName + " (" + nr + ")");
    }

    private bool IsInOut(Puzzle.ElementInterface a, Puzzle.ElementInterface b)
    {
        return a.inputOutputType == Puzzle.InputOutputType.InputOutput
            && b.inputOutputType == Puzzle.InputOutputType.InputOutput;
    }

    /// <summary>
    /// True when any side is restricted to one element; such items get index 0 or 1 from
    /// GetIndexFor, and Test skips them.
    /// </summary>
    private bool IsSpecial()
    {
        bool res = false;
        res |= itemInterface.bottom.restrictToElement;
        res |= itemInterface.top.restrictToElement;
        res |= itemInterface.left.restrictToElement;
        res |= itemInterface.right.restrictToElement;
        return res;
    }

    /// <summary>
    /// Expects one entry per internal connection, as filled by Puzzle.CalculateFlow. Restricted
    /// items return 1 if anything flows and 0 otherwise; the others index the 6x6 table by their
    /// first one or two connections.
    /// </summary>
    internal int GetIndexFor(Puzzle.Element[] elementsInPipes)
    {
        if (IsSpecial())
        {
            bool isSomethingInThePipes = false;
            foreach (var element in elementsInPipes)
            {
                if (element != Puzzle.Element.None)
                    isSomethingInThePipes = true;
            }
            if (isSomethingInThePipes)
                return 1;
            return 0;
        }
        if (elementsInPipes.Length == 1)
            return (int)elementsInPipes[0];
        // Example: Red on the first connection and Blue on the second give 2 + 6*1 = 8; entries
        // past the second are ignored.
        return (int)elementsInPipes[0] + 6 * (int)elementsInPipes[1];
    }
}
