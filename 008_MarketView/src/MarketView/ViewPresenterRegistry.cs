namespace MarketView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Controls;
    using ModelView.ViewModels;

    internal static class ViewPresenterRegistry
    {
        /// <summary>
        /// Each kind maps to one view type; Add throws on a duplicate kind, so a kind can be
        /// registered only once.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<ModelView.ViewModels.ViewKind, System.Type> viewTypes = new System.Collections.Generic.Dictionary<ModelView.ViewModels.ViewKind, System.Type>();
        /// <summary>
        /// Holds only kinds registered with the three-argument overload; GetPresenterKind searches
        /// it when the view type itself is not found.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<ModelView.ViewModels.ViewKind, System.Type> viewUpdatableTypes = new System.Collections.Generic.Dictionary<ModelView.ViewModels.ViewKind, System.Type>();
        private static readonly System.Collections.Generic.Dictionary<ModelView.ViewModels.ViewKind, ConstructorInvoker<System.Windows.Controls.UserControl>> viewConstructors = new System.Collections.Generic.Dictionary<ModelView.ViewModels.ViewKind, ConstructorInvoker<System.Windows.Controls.UserControl>>();
        /// <summary>
        /// Used to construct a view
        /// </summary>
        /// <param name="kind"> kind enum </param>
        internal static System.Windows.Controls.UserControl CreateView(ModelView.ViewModels.ViewKind kind)
        {
            // Throws KeyNotFoundException for an unregistered kind. Passes no arguments, so a
            // registered type whose first constructor takes parameters fails inside the compiled
            // delegate when it indexes the empty array.
            return viewConstructors[kind](System.Array.Empty<object>());
        }//CreateView
        /// <summary>
        /// Used to re-construct a view from a deserialized xaml definition
        /// when the first element in the Xaml is the userController.
        /// </summary>
        internal static ModelView.ViewModels.ViewKind GetPresenterKind(System.Windows.Controls.UserControl view)
        {
            if ((view) == (null))
            {
                // Null yields Unknown rather than throwing, so callers can treat both the same
                // way.
                return ViewKind.Unknown;
            }
            System.Type targetType = view.GetType();
            // Matches exact runtime types only; a subclass of a registered view is not found.
            // FirstOrDefault gives default(ViewKind) when nothing matches, which the next check
            // treats as Unknown.
            var kind = viewTypes.Keys.FirstOrDefault(k => viewTypes[k] == targetType);
            if ((kind) == (ModelView.ViewModels.ViewKind.Unknown))
            {
                // Fallback lookup in the updatable map; still Unknown if neither map holds the
                // type.
                kind = viewUpdatableTypes.Keys.FirstOrDefault(k => viewUpdatableTypes[k] == targetType);
            }
            return kind;
        }//GetPresenterKind
        /// <summary>
        /// Used to register a view/viewmodel pair for use in the constructor w/parameters
        /// </summary>
        /// <param name="viewKind"> The viewkind enum to register </param>
        /// <param name="viewType"> The type of the control to register </param>
        /// <param name="viewUpdatableType"> 
        /// The type of the interface that defines an updatable method of the control 
        /// </param>
        internal static void RegisterPresenter(ModelView.ViewModels.ViewKind viewKind, System.Type viewType, System.Type viewUpdatableType)
        {
            // Registers the view first, so if this throws on a duplicate kind the updatable map
            // stays unchanged.
            RegisterPresenter(viewKind, viewType);
            viewUpdatableTypes.Add(viewKind, viewUpdatableType);
        }
        /// <summary>
        /// Used to register a view/viewmodel pair for use in the constructor w/o parameters
        /// </summary>
        /// <param name="viewKind"> The viewkind enum to register </param>
        /// <param name="viewType"> The type of the control to register. Expects a constructor with no parameters. </param>
        internal static void RegisterPresenter(ModelView.ViewModels.ViewKind viewKind, System.Type viewType)
        {
            viewTypes.Add(viewKind, viewType);
            // Only the first public constructor is compiled, and GetConstructors gives no
            // guaranteed order, so registered views should expose exactly one. A type with no
            // public constructor throws IndexOutOfRangeException here, after viewTypes already
            // holds the kind.
            ConstructorInvoker<System.Windows.Controls.UserControl> ViewConstructor = BuildConstructor<System.Windows.Controls.UserControl>(viewType.GetConstructors()[0]);
            viewConstructors.Add(viewKind, ViewConstructor);
        }//RegisterPresenter
        /// <summary>
        /// Builds the constructor
        /// </summary>
        private static ConstructorInvoker<T> BuildConstructor<T>(System.Reflection.ConstructorInfo constructor)
        {
            // Compiles "args => new T((P0)args[0], (P1)args[1], ...)" once per registration, so
            // each later creation avoids reflection invocation.
            var parameters = constructor.GetParameters();
            var argumentsParameter = Expression.Parameter(typeof(object[]), ResourceStrings.Lookup(120470));
            var arguments = new System.Linq.Expressions.Expression[parameters.Length];
            for (int index = 0; index < parameters.Length; index++)
            {
                var indexExpression = Expression.Constant(index);
                var parameterType = parameters[index].ParameterType;
                // Each array slot is cast to its parameter's declared type; a wrong argument type
                // fails with InvalidCastException at call time, not at compile time.
                var argument = Expression.Convert(Expression.ArrayIndex(argumentsParameter, indexExpression), parameterType);
                arguments[index] = argument;
            }
            var body = Expression.New(constructor, arguments);
            return (ConstructorInvoker<T>)Expression.Lambda(typeof(ConstructorInvoker<T>), body, new System.Linq.Expressions.ParameterExpression[] { argumentsParameter }).Compile();
        }//BuildConstructor
        /// <summary>
        /// Used as a target delegate to the generated code in BuildConstructor
        /// </summary>
        private delegate T ConstructorInvoker<T>(params object[] args);
    }//CLASS
}//NAMESPACE
