/*
 * Decides at build time which disposal-tracking aspect each class under the Welvalia namespace
 * receives. The constructor multicasts this provider onto those classes. CompileTimeValidate drops
 * types that qualify for neither family. ProvideAspects yields the synchronous aspect for
 * IDisposable types and the asynchronous one for types with an IAsyncDisposable interface. Within
 * each family it picks either the variant that advises an existing dispose method or the one that
 * introduces its own, and a type qualifying for both gets a build error instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;
using PostSharp.Extensibility;

namespace Welvalia.Aspects
{
    /// <summary>
    /// Multicast from the assembly onto every class under the Welvalia namespace, acting as a
    /// provider that picks the sync or async lifetime aspect per type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    [ProvideAspectRole("Lifetime")]
    [LinesOfCodeAvoided(5)]
    [Serializable]
    public class DisposeCheckAspect : InstanceLevelAspect, IAspectProvider
    {
        public DisposeCheckAspect()
        {
            this.AttributeTargetTypes = "Welvalia.*";
            this.AttributeTargetElements = MulticastTargets.Class;
            this.AttributeTargetMemberAttributes = MulticastAttributes.AnyVisibility | MulticastAttributes.NonAbstract | MulticastAttributes.UserGenerated;
        }

        public override bool CompileTimeValidate(Type type)
        {
            // A type is kept when it qualifies for at least one family, so types with both
            // interfaces still reach ProvideAspects, where the conflict is reported.
            return base.CompileTimeValidate(type) && (ShouldApplyDisposeAsyncCheckAspect(type) || ShouldApplySimpleDisposeCheckAspect(type));
        }

        public IEnumerable<AspectInstance> ProvideAspects(object targetElement)
        {
            var type = (Type)targetElement;
            var shouldApplySimpleDisposeCheckAspect = ShouldApplySimpleDisposeCheckAspect(type);
            var shouldApplyDisposeAsyncCheckAspect = ShouldApplyDisposeAsyncCheckAspect(type);

            if (shouldApplySimpleDisposeCheckAspect && shouldApplyDisposeAsyncCheckAspect)
            {
                Message.Write(type, SeverityType.Error, "1000", "A class (in this case {0}) should not implement both IDisposable and IAsyncDisposable. Please remove one of the implementations", type);
                // stop processing - we have to fix the error in the implementation first
                yield break;
            }

            if (shouldApplySimpleDisposeCheckAspect)
            {
                InternalSyncDisposeCheckAspectBase internalSyncDisposeCheckAspect;
                // A concrete class that declares no Dispose(bool) of its own gets the variant that
                // introduces one and forwards to the inherited method. Abstract classes and
                // classes declaring Dispose(bool) get the advising variant. For an abstract class
                // without one, that pointcut selects nothing, so only the disposed-state guards of
                // the base apply.
                if (!type.IsAbstract && !InternalSyncDisposeCheckAspect.SelectDisposeMethod(type).Any())
                {
                    internalSyncDisposeCheckAspect = new InternalSyncDisposeCheckAspectNoOverride();
                }
                else
                {
                    internalSyncDisposeCheckAspect = new InternalSyncDisposeCheckAspect();
                }

                yield return new AspectInstance(targetElement, internalSyncDisposeCheckAspect);
            }

            if (shouldApplyDisposeAsyncCheckAspect)
            {
                InternalAsyncDisposeCheckAspectBase internalAsyncDisposeCheckAspect;
                // Same choice for the async family, keyed on a declared parameterless DisposeAsync
                // returning Task.
                if (!type.IsAbstract && !InternalAsyncDisposeCheckAspect.SelectDisposeAsyncMethod(type).Any())
                {
                    internalAsyncDisposeCheckAspect = new InternalAsyncDisposeCheckAspectNoOverride();
                }
                else
                {
                    internalAsyncDisposeCheckAspect = new InternalAsyncDisposeCheckAspect();
                }

                yield return new AspectInstance(targetElement, internalAsyncDisposeCheckAspect);
            }
        }

        private static bool ShouldApplyDisposeAsyncCheckAspect(Type type)
        {
            // The async interface is looked up by simple name, so any interface named
            // IAsyncDisposable qualifies. Value types, IComponent implementations and names
            // containing a double underscore are excluded here, as in the synchronous test.
            return !type.IsValueType && !typeof(System.ComponentModel.IComponent).IsAssignableFrom(type) && !type.Name.Contains("__") && type.GetInterface("IAsyncDisposable") != null;
        }

        private static bool ShouldApplySimpleDisposeCheckAspect(Type type)
        {
            return !type.IsValueType && !typeof(System.ComponentModel.IComponent).IsAssignableFrom(type) && !type.Name.Contains("__") && typeof(IDisposable).IsAssignableFrom(type);
        }
    }
}
