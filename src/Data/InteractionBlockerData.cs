/*
 * Pairs the object causing a block with the localized notification text and icon shown for it.
 */
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Interaction.Data
{
    public class InteractionBlockerData
    { 
        public object Blocker;

        public LocalizedString Notification;
        public Sprite NotificationIcon;
    }
}
