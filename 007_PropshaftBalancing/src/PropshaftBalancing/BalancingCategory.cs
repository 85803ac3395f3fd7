/*
 * A node in a tree of balancing categories, holding a description, image bytes, warning text,
 * child categories and its balance configurations. XmlInclude lets XmlSerializer handle
 * AdvancedCategory entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PropshaftBalancing
{
    [XmlInclude(typeof(AdvancedCategory))]
    public class BalancingCategory : IHasDescription
    {
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public BalancingCategory()
        {
            SubCategories = new List<BalancingCategory>();
            BalanceConfigs = new List<PropshaftBalancing.Config.BaseBalanceConfig>();
        }
        public String Description { get; set; }
        public Byte[] ImageBytes { get; set; }
        public List<BalancingCategory> SubCategories { get; set; }
        public List<PropshaftBalancing.Config.BaseBalanceConfig> BalanceConfigs { get; set; }
        public string WarningText { get; set; }
    }
}
