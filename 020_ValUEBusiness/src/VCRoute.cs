/*
 * Pairs a source channel with a target. A route counts as active only while its source has an Id.
 */
namespace ValUE.Business
{
	public class VCRoute
	{
		private IVCPartner _src;

		public IVCPartner Src {
			get => _src;
			set {
				if(_src != value)
				{
					_src = value;
				}
			}
		}

		public IVCPartner Target { get; set; }

		public bool IsActive {
			get => Src.Id != null;
		}

		public VCRoute() {
			// A new route starts inactive, because the disabled channel has a null Id.
			_src = VirtualChannel.Disabled;
		}
	}
}
