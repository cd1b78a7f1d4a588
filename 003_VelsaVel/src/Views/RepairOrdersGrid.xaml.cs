/*
 * A DataGrid for repair orders. Each time its items source changes, it passes the old and new
 * sources to DataGridItemsSourceSortingHelper, so the column sort arrows follow the view's sort
 * descriptions.
 */
using System.Collections;
using System.Windows.Controls;

namespace VelsaVel.Views
{
    public partial class RepairOrdersGrid : DataGrid
    {
        public RepairOrdersGrid()
        {
            InitializeComponent();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            DataGridItemsSourceSortingHelper.SetupSortDescriptionsColumnsBinding(this, oldValue, newValue);
        }
    }
}
