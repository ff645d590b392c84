/*
 * Enumerations for tree species, cutting methods, bioenergy units, sale locations, harvester sizes
 * and stand activities; none of them hold any logic.
 */
namespace Forest {
    using System;
    using System.ComponentModel;
    using Forest.Model.Stand;

    [Serializable]
    public enum Trees { Pine, Spruce, Broadleaf }

    public enum CuttingMethod { WholeTrees, DelimbedWood }

    /// <summary>
    /// Each unit's Description attribute holds its display label.
    /// </summary>
    public enum BioUnit {
        [Description("Mwh")] MWh,
        [Description("ton DM")] tonDM,
        [Description("m³ loose")] m3loose,
        [Description("m³ solid")] m3solid
    }

    public enum SaleLocation { Roadside, PlantGateChip, PlantGateLoose }

    public enum HarvesterSize { Standard, Small }

    public enum Activity { FinalFelling, PCThinn, Thinn }
}
