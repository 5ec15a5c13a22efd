/*
 * Pin modes a GPIO can take: In, Out or Hiz.
 */
namespace ValUE.Business
{
    public enum GpioState
    {
        In,
        Out,
        Hiz
    }
}
