using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation
{
    /// <summary>
    ///     Mediation extras.
    /// </summary>
    public abstract class MediationExtras
    {
        /// <summary>
        ///     The android mediation configuration builder class name.
        /// </summary>
        /// <value>The android mediation configuration builder class name.</value>
        public abstract string AndroidMediationExtraBuilderClassName { get; }

        /// <summary>
        ///     The iOS mediation extra builder class name.
        /// </summary>
        /// <value>The iOS mediation extra builder class name.</value>
        public abstract string IOSMediationExtraBuilderClassName { get; }

        /// <summary>
        ///     Key value extra parameters you'd like to pass to the client side adapters in mediation.
        /// </summary>
        /// <value>Key value extra parameters you'd like to pass to the client side adapters in mediation.</value>
        public Dictionary<string, string> Extras { get; protected set; }

        /// <summary>
        ///     MediationExtras constructor.
        /// </summary>
        public MediationExtras()
        {
            // Starts empty so adapters always receive a dictionary; subclasses can replace it
            // through the protected setter.
            Extras = new Dictionary<string, string>();
        }
    }
}
