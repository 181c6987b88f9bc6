/*
 * Defines the contract for a table of service options. Callers choose whether it shows buttons,
 * where its commands go and whether at least one component must stay selected, and they supply
 * delegates that build the option form for a whole service bundle or for a single component.
 * Configuration goes in through the SetServiceConfig overloads and SetServiceComponentConfig, and
 * comes back out as dictionaries.
 */
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.Wizard;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.Lib;

namespace Minonex.CP.common
{
    public delegate ServiceComponentForm ServiceOptionsFormCreator(ComponentBundle service);
    public delegate ServiceComponentForm ServiceComponentOptionsFormCreator(ComponentData component);
    
    /// <summary>
    /// IServiceOptionsTable - An interface to config the plans' ServiceOptionsTable
    /// </summary>	
    public interface IServiceOptionsTable
    {
        bool HasButtons
        {
            get;
            set;
        }
        
        CommandEventHandler Command
        {
            get;
            set;
        }

        bool EnforceAtLeastOneComponent
        {
            get;
            set;
        }

        ServiceOptionsFormCreator ServiceFormCreator
        {
            get;
            set;
        }

        ServiceComponentOptionsFormCreator ServiceComponentFormCreator
        {
            get;
            set;
        }

        void SetServiceConfig(ComponentBundle svc);
        EDictionary GetServiceConfig();
        void SetServiceConfig(EDictionary config);
        void SetServiceComponentConfig(ComponentData data);
        IDictionary GetServiceComponentConfigs();
    }
}
