using System;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using Microsoft.Office.DocumentManagement;

namespace Lorlevo.SPS2010.Features.Features.LorlevoIDNConfig
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("7ec2c57c-3dca-4e59-8a7c-b5d3243ca0bb")]
    public class LorlevoIDNConfigEventReceiver : SPFeatureReceiver
    {


        /// <summary>
        /// Restores the default provider for the site collection. Parent is cast to SPWeb, so the
        /// feature must be web-scoped.
        /// </summary>
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            DocumentId.SetDefaultProvider((properties.Feature.Parent as SPWeb).Site);
        }


        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {

            if (properties.Feature != null) DocumentId.SetDefaultProvider((properties.Feature.Parent as SPWeb).Site); // no feature instance at uninstall

        }

    }
}
