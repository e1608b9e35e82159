/*
 * Holds a purchased-items value and one unlock flag per packet; the int constructor sets the first
 * to zero and allocates the flag array.
 */
namespace FlowerGarden
{
    public struct UbiquitousState
    {
        public uint       purchasedItems;
        public bool[]     packetUnlocked;
        public UbiquitousState(int parameterless)
        {
            this.purchasedItems  = uint.MinValue;
            this.packetUnlocked  = new bool[Packets.MaxPacketCount];
        }
    }

}
