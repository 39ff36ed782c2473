namespace Welvalia.Contracts.OneOf
{
    using System;
    using global::OneOf;
    using Types = global::OneOf.Types;

    /// <summary>
    /// Helper methods for create an Option
    /// </summary>
    public static class Option
    {
        /// <summary>
        /// Represents an empty option
        /// </summary>
        public static Types.None None { get; } = default;

        /// <summary>
        /// Helps to create an option
        /// </summary>
        public static Option<TValue> FromNullableResult<TValue>(TValue result) => result is null ? (Option<TValue>)None : result;

        /// <summary>
        /// Helps to create an option
        /// </summary>
        public static Option<TValue> FromNullableResult<TValue>(TValue? result) where TValue : struct
            => result.HasValue ? (Option<TValue>)result.Value : (Option<TValue>)None;

        /// <summary>
        /// Shortcut method for returning an option
        /// </summary>
        public static Option<TValue> FromResult<TValue>(TValue result) => result;
    }

    /// <summary>
    /// Represents a result of a operation/function like "Try". This object has helper methods which makes chaining operation really easy and legible
    /// </summary>
    /// <typeparam name="TValue">The return value type</typeparam>
    public class Option<TValue> : OneOfBase<TValue, Types.None>
    {
        /// <summary>
        /// The value case, which HasResult reads through IsT0.
        /// </summary>
        private Option(TValue value) : base(OneOf<TValue, Types.None>.FromT0(value))
        {
        }

        /// <summary>
        /// The empty case, which IsEmpty reads through IsT1; it holds no value to be read as a result.
        /// </summary>
        private Option(Types.None none) : base(OneOf<TValue, Types.None>.FromT1(none))
        {
        }

        /// <summary>
        /// When this indicator is true it means the option is not empty and contains a value (a result from the operation etc.)
        /// </summary>
        public bool HasResult => IsT0;

        /// <summary>
        /// When this indicator is true it means the option is empty.
        /// </summary>
        public bool IsEmpty => IsT1;

        /// <summary>
        /// Allows you to return an option by just returning a value e.g. return new int();
        /// </summary>
        public static implicit operator Option<TValue>(TValue value) => new Option<TValue>(value);

        /// <summary>
        /// Allows you to return an option by just returning a <see cref="Types.None"/> e.g. return Option.None;
        /// </summary>
        public static implicit operator Option<TValue>(Types.None none) => new Option<TValue>(none);

        /// <summary>
        /// Takes another Option and run it against the current. If both succeed then returns an option that holds both return types.
        /// If it fails (whether it is the original option or the new one) then returns an option of type None
        /// </summary>
        /// <remarks>
        /// This method does not throw based on match succeed or not. Only check the result of the operation
        /// </remarks>
        public Option<(TValue, TValue2)> And<TValue2>(Func<Option<TValue2>> otherOption)
            => Match(success => otherOption().Match(
                (success2) => (success, success2),
                (none) => (Option<(TValue, TValue2)>)none),
                (none) => (Option<(TValue, TValue2)>)none);

        /// <summary>
        /// Takes another Option and run it against the current. If both succeed then returns an option that holds both return types.
        /// If it fails (whether it is the original option or the new one) then returns an option of type None
        /// </summary>
        /// <remarks>
        /// This method does not throw based on match succeed or not. Only check the result of the operation
        /// </remarks>
        public Option<(TValue, TValue2)> And<TValue2>(Option<TValue2> otherOption)
            => Match(success => otherOption.Match(
                (success2) => (success, success2),
                (none) => (Option<(TValue, TValue2)>)none),
                (none) => (Option<(TValue, TValue2)>)none);

        /// <summary>
        /// Takes another option and return the first option that is success.
        /// If both option fails then returns an option of type None
        /// </summary>
        public OneOf<TValue, TValue2, Types.None> First<TValue2>(Func<Option<TValue2>> otherOption)
            => Match(success => (OneOf<TValue, TValue2, Types.None>)success,
                none => otherOption().Match(
                    (success2) => (OneOf<TValue, TValue2, Types.None>)success2,
                    (none2) => (OneOf<TValue, TValue2, Types.None>)none2));

        /// <summary>
        /// Takes another option and return the first option that is success.
        /// If both option fails then returns an option of type None
        /// </summary>
        public OneOf<TValue, TValue2, Types.None> First<TValue2>(Option<TValue2> otherOption)
            => Match(success => (OneOf<TValue, TValue2, Types.None>)success,
                none => otherOption.Match(
                    (success2) => (OneOf<TValue, TValue2, Types.None>)success2,
                    (none2) => (OneOf<TValue, TValue2, Types.None>)none2));

        /// <summary>
        /// Allows you to map one option type to another.
        /// If it fails but it will return an empty option of the type mapped.
        /// </summary>
        public Option<TMapResult> MapResult<TMapResult>(Func<TValue, TMapResult> mapper)
            => Match(result => mapper(result), (none) => (Option<TMapResult>)none);

        /// <summary>
        /// Shorthand method for unwrapping the option safely.
        /// If the option is empty it will throw a <see cref="System.InvalidOperationException"/>
        /// </summary>
        public TValue Result() => AsT0;

        /// <summary>
        /// Allows you to provide an additional condition/s to the operation.
        /// If the result fails to pass the predicate the operation will return a Empty option type.
        /// </summary>
        public Option<TValue> Where(Func<TValue, bool> predicate)
            => Match(result => predicate(result) ? (Option<TValue>)result : Option.None, (none) => (Option<TValue>)none);
    }
}
