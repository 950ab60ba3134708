using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry.Properties;
using Autodesk.DesignScript.Interfaces;

namespace Autodesk.DesignScript.Geometry
{
    /// <summary>
    /// Base of the geometry wrappers: it holds the kernel's entity and turns kernel entities into
    /// wrappers of the registered types.
    /// </summary>
    public abstract class Geometry
    {
        /// <summary>
        /// The kernel's modelling range, in kernel units: a length beyond it can't be modelled.
        /// </summary>
        private const double ModellingRange = 1e4;

        private static readonly List<KeyValuePair<Type, Func<IGeometryEntity, bool, Geometry>>> hostTypes = new List<KeyValuePair<Type, Func<IGeometryEntity, bool, Geometry>>>();

        static Geometry()
        {
            Curve.InitType();
        }

        internal Geometry(IGeometryEntity host, bool persist)
        {
            HostImpl = host;
        }

        /// <summary>
        /// Model units per kernel unit; the host sets it.
        /// </summary>
        internal static double scaleFactor = 1.0;

        internal IGeometryEntity HostImpl { get; }

        /// <summary>
        /// Throws when a length, in model units, lies outside the kernel's modelling range at the
        /// current scale.
        /// </summary>
        internal static void CheckArgsForAsmExtents(List<double> args)
        {
            foreach (var length in args)
            {
                if (double.IsNaN(length) || Math.Abs(length) > ModellingRange * scaleFactor)
                    throw new ArgumentOutOfRangeException(nameof(args), length, string.Format(Resources.ModellingRangeExceeded, length, ModellingRange * scaleFactor));
            }
        }

        internal static void RegisterHostType(Type hostType, Func<IGeometryEntity, bool, Geometry> constructor)
        {
            hostTypes.Add(new KeyValuePair<Type, Func<IGeometryEntity, bool, Geometry>>(hostType, constructor));
        }

        /// <summary>
        /// Wraps an entity as the first registered type that it implements; null gives null.
        /// </summary>
        internal static Geometry Wrap(IGeometryEntity host, bool persist = true, IGeometryEntity context = null)
        {
            if (host == null)
                return null;
            var hostType = hostTypes.FirstOrDefault(t => t.Key.IsInstanceOfType(host));
            if (hostType.Value == null)
                throw new ArgumentException("No geometry type is registered for " + host.GetType().Name);
            return hostType.Value(host, persist);
        }

        internal static Geometry[] Wrap(IGeometryEntity[] hosts, bool persist = true)
        {
            return hosts.Select(host => Wrap(host, persist)).ToArray();
        }

        internal static IGeometryEntity Unwrap(Geometry geometry)
        {
            return geometry.HostImpl;
        }
    }
}
