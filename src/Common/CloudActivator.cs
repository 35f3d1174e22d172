/*
 * Builds, once per instance, a compiled delegate that calls the first public constructor of
 * TClass, so later instances are made without reflection. The constructor compiles an expression
 * tree over that constructor's parameters, and GetInstance invokes it with an empty argument
 * array.
 */
namespace QuariBex.Common
{
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    public class CloudActivator<TClass> where TClass : class
    {
        private readonly ObjectActivator<TClass> objectActivator;

        /// <summary>
        /// GetConstructors lists only public instance constructors; First throws
        /// InvalidOperationException when there are none.
        /// </summary>
        public CloudActivator()
        {
            // it expects single constructor
            ConstructorInfo ctor = typeof(TClass).GetConstructors().First();
            objectActivator = GetActivator(ctor);
        }

        /// <summary>
        /// returns result for "new Func(arg1, arg2, arg3, etc.)"
        /// </summary>
        private ObjectActivator<TClass> GetActivator(ConstructorInfo ctor)
        {
            ParameterInfo[]     paramsInfo = ctor.GetParameters();
            ParameterExpression param = Expression.Parameter(typeof(object[]), "args");
            Expression[]        argsExp = new Expression[paramsInfo.Length];

            // Each argument is read from args[i] and converted to its parameter type, which
            // unboxes value types; a missing array element throws IndexOutOfRangeException when
            // the delegate runs.
            for (int i = 0; i < paramsInfo.Length; i++)
            {
                Expression        index    = Expression.Constant(i);
                System.Type       paramType = paramsInfo[i].ParameterType;
                Expression        accessor = Expression.ArrayIndex(param, index);
                Expression        cast     = Expression.Convert(accessor, paramType);
                argsExp[i] = cast;
            }

            NewExpression                       newExp = Expression.New(ctor, argsExp);
            LambdaExpression                    lambda = Expression.Lambda(typeof(ObjectActivator<TClass>), newExp, param);
            return (ObjectActivator<TClass>)lambda.Compile();
        }

        public TClass GetInstance()
        {
            // Passes no arguments, so this only works when the chosen constructor takes none.
            return objectActivator(new object[0]);
        }
    }
}
