/*
 * Section and row pair that locates a cell in a sectioned table.
 */
using UnityEngine;


namespace FlowerGarden
{
    public struct NSIndexPath
    {
        public int section;
        public int row;
    }
}
