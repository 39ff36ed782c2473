namespace Welvalia.Identity.Contracts
{
    using System;

    /// <summary>
    /// Base interface for LiUiP grammar value implementation.
    /// </summary>
    public interface IValue : IComparable<IValue>, IValidatable
    {
        /// <summary>
        /// Gets value usable for further processing inside a parent AstNode.
        /// </summary>
        string AsString { get; }
    }
}
