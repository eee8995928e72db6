// Host-only calls for the Upsight stand-in: what the game recorded, and a fresh start.
using System.Collections.Generic;

namespace StandIn
{
    public static partial class EngineHost
    {
        /// <summary>
        /// Events, milestones, purchases, changed user attributes, push registration and shown billboards, in order.
        /// </summary>
        public static readonly List<UpsightRecord> UpsightRecords = new List<UpsightRecord>();

        internal static void ResetUpsight()
        {
            UpsightRecords.Clear();
            Upsight.managedVariables = null;
            Upsight.userAttributes.Clear();
            Upsight.scopesWithContent.Clear();
            UpsightManager.managedVariablesDidSynchronizeEvent = null;
            UpsightManager.billboardDidReceiveRewardEvent = null;
            UpsightManager.onBillboardAppearEvent = null;
            UpsightManager.onBillboardDismissEvent = null;
        }
    }
}
