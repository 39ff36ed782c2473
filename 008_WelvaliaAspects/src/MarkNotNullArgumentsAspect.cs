/*
 * Adds JetBrains NotNull annotations at build time to constructors and methods. The annotation
 * goes on a method's return value and on each parameter that NullableDetectionLogic accepts as an
 * input reference parameter. Targets that logic finds marked nullable, or that already carry
 * NotNull, are skipped. CompileTimeValidate filters out methods with nothing to annotate, and
 * ProvideAspects yields one attribute-introduction instance per target, all sharing a single
 * aspect object built in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Extensibility;
using PostSharp.Reflection;

namespace Welvalia.Aspects
{
    [MulticastAttributeUsage(
        MulticastTargets.InstanceConstructor | MulticastTargets.Method,
        Inheritance = MulticastInheritance.Strict)]
    [LinesOfCodeAvoided(0)]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = true)]
    public class MarkNotNullArgumentsAspect : MethodLevelAspect, IAspectProvider
    {
        /// <summary>
        /// Resolved once: the parameterless constructor of NotNullAttribute from which every
        /// introduced attribute is built.
        /// </summary>
        private static readonly ConstructorInfo NotNullAttributeConstructorInfo;
        private static readonly CustomAttributeIntroductionAspect NotNullCustomAttributeIntroductionAspect;

        static MarkNotNullArgumentsAspect()
        {
            NotNullAttributeConstructorInfo = typeof(NotNullAttribute).GetConstructor(Type.EmptyTypes);
            NotNullCustomAttributeIntroductionAspect =
                new CustomAttributeIntroductionAspect(new ObjectConstruction(NotNullAttributeConstructorInfo));
        }

        public override bool CompileTimeValidate(MethodBase method)
        {
            if (!base.CompileTimeValidate(method)) return false;
            // Accessors, operators and other special-name methods, except constructors, are skipped entirely.
            if (method.IsSpecialName && !method.IsConstructor) return false;
         
            // Constructors are not MethodInfo, so for them only parameters can qualify.
            var methodInfo = method as MethodInfo;
            var isMethodReturningNullableValue = methodInfo != null &&
                                               NullableDetectionLogic.IsTypeNullable(methodInfo.ReturnType) &&
                                               !NullableDetectionLogic.IsMethodReturnValueMarkedAsNullable(methodInfo);
            // Unlike ProvideAspects, this test ignores existing NotNull attributes. A method whose
            // candidates are all already annotated passes here and then receives no aspect.
            return isMethodReturningNullableValue || method.GetParameters().Any(notNullParameter => NullableDetectionLogic.IsInputAndReferenceParameter(notNullParameter) && !NullableDetectionLogic.IsMarkedAsNullable(notNullParameter));
        }

        public IEnumerable<AspectInstance> ProvideAspects(object targetElement)
        {
            var targetMethod = (MethodBase)targetElement;

            if (targetElement is MethodInfo targetMethodInfo &&
                !targetMethodInfo.IsDefined(typeof(NotNullAttribute), true) &&
                NullableDetectionLogic.IsTypeNullable(targetMethodInfo.ReturnType) &&
                !NullableDetectionLogic.IsMethodReturnValueMarkedAsNullable(targetMethodInfo))
            {
                yield return new AspectInstance(targetMethod, NotNullCustomAttributeIntroductionAspect);
            }

            // A parameter must pass the nullable test and lack NotNull. For example, in
            // Save(string name, [NotNull] string path), only name is annotated, given that both
            // pass the nullable test.
            var parametersToBeProvidedWithAspect = targetMethod
                                                   .GetParameters()
                                                   .Where(parameter => NullableDetectionLogic.IsInputAndReferenceParameter(parameter) && !NullableDetectionLogic.IsMarkedAsNullable(parameter))
                                                   .Where(
                                                       parameter =>
                                                           !parameter.IsDefined(
                                                               typeof(NotNullAttribute),
                                                               true)); // exclude whatever was explicitly annotated with NotNull
            // Each qualifying parameter gets its own AspectInstance, all pointing at the shared
            // introduction aspect.
            foreach (var parameter in parametersToBeProvidedWithAspect)
            {
                yield return new AspectInstance(parameter, NotNullCustomAttributeIntroductionAspect);
            }
        }
    }
}
