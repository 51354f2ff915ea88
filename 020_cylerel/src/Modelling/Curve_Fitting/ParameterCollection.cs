/*
 * An ordered, indexable collection of Parameter objects with no added behaviour.
 */
using System.Collections.ObjectModel;

namespace cylerel.Modelling.Curve_Fitting
{
    public class ParameterCollection : Collection<Parameter>
    {
        public ParameterCollection() : base() { }
    };

}
