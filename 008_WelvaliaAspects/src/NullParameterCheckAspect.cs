/*
 * PostSharp aspect, multicast to every type under Welvalia.*, that throws ArgumentNullException on
 * method entry when a reference-type parameter not marked CanBeNull receives null. At build time
 * CompileTimeValidate decides which methods get woven, and CompileTimeInitialize stores the
 * positions of the parameters to check in a serialized array. At run time OnEntry reads those
 * positions against the call's arguments. Which parameters qualify is decided by
 * NullableDetectionLogic, which also honours CanBeNull inherited from interface and base methods.
 */
using System.Diagnostics;

namespace Welvalia.Aspects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using PostSharp.Aspects;
    using PostSharp.Aspects.Dependencies;
    using PostSharp.Extensibility;

    /// <summary>
    /// Automatically checks non nullable type parameters for a null value.
    /// Applied to all types in assembly since all classes in Welvalia namespaces should have active pre-build warnings and disabled null reference types.
    /// </summary>
    [AspectRoleDependency(
        AspectDependencyAction.Order,
        AspectDependencyPosition.Before,
        "Lifetime")]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    [LinesOfCodeAvoided(3)]
    [Serializable]
    public class NullParameterCheckAspect : OnMethodBoundaryAspect
    {
        /// <summary>
        /// Positions of the parameters to check, worked out at build time and carried to run time
        /// through serialization. It stays null when no parameter qualifies.
        /// </summary>
        private byte[] checkedArgumentIndices;

        /// <inheritdoc />
        public NullParameterCheckAspect()
        {
            // Multicast to every type under the Welvalia namespace at any visibility, including
            // compiler-generated members marked UserGenerated.
            this.AttributeTargetTypes = "Welvalia.*";
            this.AttributeTargetTypeAttributes = MulticastAttributes.AnyVisibility;
            this.AttributeTargetMemberAttributes = MulticastAttributes.AnyVisibility | MulticastAttributes.UserGenerated;
            this.SemanticallyAdvisedMethodKinds = SemanticallyAdvisedMethodKinds.None;
        }

        /// <inheritdoc />
        public override void CompileTimeInitialize(MethodBase method, AspectInfo aspectInfo)
        {
            var indexLookup = GetParameterInfoPositions(method);

            if (indexLookup != null)
            {
                this.checkedArgumentIndices = indexLookup.Select(x => (byte)x.Position).ToArray();
            }
        }

        /// <inheritdoc />
        public override bool CompileTimeValidate(MethodBase method)
        {
            // Methods with the PreserveSig implementation flag are never woven. A method whose
            // return value is marked CanBeNull is woven even with no checkable parameter; its
            // indices then stay null and OnEntry returns at once.
            if (!method.MethodImplementationFlags.HasFlag(MethodImplAttributes.PreserveSig))
            {
                if (GetParameterInfoPositions(method) != null ||
                    NullableDetectionLogic.IsMethodReturnValueMarkedAsNullable(method))
                {
                    return base.CompileTimeValidate(method);
                }
            }

            return false;
        }

        /// <inheritdoc />
        [DebuggerNonUserCode]
        [DebuggerStepThrough]
        public sealed override void OnEntry(MethodExecutionArgs args)
        {
            base.OnEntry(args);

            if (this.checkedArgumentIndices == null)
            {
                return;
            }

            // Indices are scanned in parameter order, so for M(a, b) called with both null the
            // exception names a.
            var nullArgument = this.checkedArgumentIndices.Where(parameterIndex => args.Arguments[parameterIndex] == null).Select(parameterIndex => new { parameterIndex, parameterInfo = args.Method.GetParameters()[parameterIndex] }).FirstOrDefault(t => t != null);

            if (nullArgument != null)
            {
                throw new ArgumentNullException(nullArgument.parameterInfo.Name);
            }
        }

        /// <summary>
        /// Returning null rather than an empty sequence lets both callers test for nothing to check
        /// with a single null comparison.
        /// </summary>
        private static IEnumerable<ParameterInfo> GetParameterInfoPositions(MethodBase method)
        {
            // Getter and setter do not have parameters that can be null.
            if (method.IsSpecialName && !method.IsConstructor)
            {
                return null;
            }

            if (method.IsAbstract)
            {
                return null;
            }

            var parameters = method.GetParameters().Where(parameterInfo => NullableDetectionLogic.CanBeMarkedAsNullable(parameterInfo) && !NullableDetectionLogic.IsMarkedAsNullable(parameterInfo)).ToArray();

            return !parameters.Any() ? null : parameters;
        }
    }
}
