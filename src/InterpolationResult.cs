namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// Outcome of MathLib.Interpolate. DotNetUtil.Interpolate hands the number to COM callers, so
    /// NoError stays 0.
    /// </summary>
    public enum InterpolationResult
    {
        NoError = 0,
        ExtrapolateLeft,
        ExtrapolateRight,
        NoPoints,
        OnlyOnePoint,
        Failed
    }
}
