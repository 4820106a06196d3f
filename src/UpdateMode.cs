namespace Updater.CoreModule
{
    /// <summary>
    /// How the written firmware is verified
    /// </summary>
    public enum UpdateMode
    {
        /// <summary>
        /// Verify each written byte
        /// </summary>
        VerifyEachByte = 0,

        /// <summary>
        /// Do not verify the written data
        /// </summary>
        NoVerify = 1,
    }
}
