#region - Using Directives -

using System.Linq;
using Cynerix.iM2.Level2.Entities;

#endregion - Using Directives -

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
	/// <summary>
	/// Design-time TCP/IP server editor: the base gets a designer physicals list, no configuration
	/// and View access. Physical is then set to the sample model's first TcpIpServerConfiguration,
	/// or null.
	/// </summary>
	public class TcpIpServerDetailsViewModelDesigner
		: TcpIpServerDetailsViewModel
	{
        #region - Constructor -
		public TcpIpServerDetailsViewModelDesigner()
			: base(new PhysicalsListViewModelDesigner(), null, Common.ObjectAccessLevel.View)
		{
            this.Physical = (TcpIpServerConfiguration)this.ParentViewModel.Model.PhysicalConfigurations.FirstOrDefault(a => a is TcpIpServerConfiguration);
		} 
        #endregion - Constructor -
	}
}
