/*
 * Callbacks around a message's appearance and disappearance, each passed an integer context.
 */
using UnityEngine;

namespace FlowerGarden
{
    public interface MessageDelegate
    {
        void MessageWillAppear(int context);
        void MessageDidDisappear(int context);
    }
}
