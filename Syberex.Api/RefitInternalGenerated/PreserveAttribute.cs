/*
 * Defines an internal sealed marker attribute with no logic of its own; code or tooling that finds
 * it reads its two boolean fields.
 */
using System;
using System.Net.Http;
using Refit;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Reactive.Linq;
using Syberex.Api.Models;

namespace RefitInternalGenerated
{
    /// <summary>
    /// Can be applied to types, constructors, methods, properties, fields, events and delegates,
    /// but not to assemblies, modules, parameters or return values.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : global::System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
