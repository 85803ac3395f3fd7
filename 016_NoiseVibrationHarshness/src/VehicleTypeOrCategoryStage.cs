using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TSWizards;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

/// <summary>
/// Wizard step listing the vehicle types of a category, as a tree of its sub-categories, that the chosen
/// vehicle communication interface can connect to; the chosen type is handed to the wizard
/// (<see cref="IVehicleTypeHolder"/>), and Next is enabled once a vehicle type is chosen.
/// </summary>
internal class VehicleTypeOrCategoryStage : MelnoZa.Common.WizardSteps.BaseStepNoHelp
{
    private static int _stepCount;

    private readonly TreeView _tree;
    private readonly VehicleCommunicationInterface _vehicleCommunicationInterface;

    public VehicleTypeOrCategoryStage(VehicleCategory vehicleCategory, VehicleCommunicationInterface vehicleCommunicationInterface)
    {
        _vehicleCommunicationInterface = vehicleCommunicationInterface;
        Description.Text = "Select the vehicle type";
        _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        if (vehicleCategory != null)
            AddChildren(_tree.Nodes, vehicleCategory);
        _tree.AfterSelect += OnAfterSelect;
        Controls.Add(_tree);
        _tree.BringToFront();
    }

    /// <summary>
    /// A step name no other step of this kind has (the wizard finds steps by name).
    /// </summary>
    public static string GetNewUniqueStepName()
    {
        return "VehicleTypeOrCategoryStage" + Interlocked.Increment(ref _stepCount);
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        Wizard.NextEnabled = _tree.SelectedNode?.Tag is VehicleType;
    }

    private void AddChildren(TreeNodeCollection nodes, VehicleCategory category)
    {
        foreach (VehicleCategory subCategory in category.Categories
                     .Where(c => c.VehicleTypeExistsWhere(true, IsConnectable)))
        {
            var node = new TreeNode(subCategory.Name) { Tag = subCategory };
            AddChildren(node.Nodes, subCategory);
            nodes.Add(node);
        }

        foreach (VehicleType vehicleType in category.VehicleTypes.Where(IsConnectable))
            nodes.Add(new TreeNode(vehicleType.Name) { Tag = vehicleType });
    }

    /// <summary>
    /// A J2534 interface connects through the vehicle type's pass-thru connections; other interfaces to any type.
    /// </summary>
    private bool IsConnectable(VehicleType vehicleType)
    {
        return !(_vehicleCommunicationInterface is J2534VehicleCommunicationInterface)
               || vehicleType.Connections.Any(connection => connection is PassThruConnection);
    }

    private void OnAfterSelect(object sender, TreeViewEventArgs e)
    {
        var vehicleType = e.Node.Tag as VehicleType;
        if (vehicleType != null && Wizard is IVehicleTypeHolder holder)
            holder.VehicleType = vehicleType;
        if (Wizard != null)
            Wizard.NextEnabled = vehicleType != null;
    }
}
