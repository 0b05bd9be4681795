/*
 * Initialize must run before Get. It scans the given assemblies plus this one for classes marked
 * with ConsumerTypeAttribute and fills a shared static map. Each entry maps an entity type to
 * creators that hold a compiled constructor delegate. Get then finds the single creator for an
 * entity's runtime type whose class fits TResult, builds the consumer and hands it the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using PhoneGapSharpCore.Extend;

namespace QuestNotesCommon.Dependency
{
    /// <summary>
    /// The constructor delegate is compiled once here, so each Create costs only a delegate call.
    /// </summary>
    public class ConsumerCreator
    {
        public Type Type { get; set; }
        public ObjectActivatorCreator.ObjectActivator Activator { get; set; }

        public ConsumerCreator(Type type)
        {
            Type = type;
            Activator = ObjectActivatorCreator.GetActivator(type);
        }

        public object Create()
        {
            // Passes no arguments, so the class's first constructor must take none; a parameter
            // would index past the empty args array.
            return Activator();
        }

    }


    public class ObjectActivatorCreator
    {

        public delegate object ObjectActivator(params object[] args);

        public static ObjectActivator GetActivator(Type type)
        {
            // Takes the first public constructor reflection reports and throws if the type has
            // none.
            var ctor = type.GetConstructors().First();

            var parameters = ctor.GetParameters();

            //ラムダ式の引数
            ParameterExpression param = Expression.Parameter(typeof(object[]), "args");

            //コンストラクタに渡す引数をあらわす式ツリーを作ります
            Expression[] argsExp = new Expression[parameters.Length];

            //param配列に格納されている引数をコンストラクタの各引数の型にキャストする式ツリーを作ります
            for (int i = 0; i < parameters.Length; i++)
            {
                // Each parameter i becomes (ParamType)args[i]. For ctor(string, int) the lambda is
                // args => new T((string)args[0], (int)args[1]). Convert unboxes value types.
                Expression index = Expression.Constant(i);
                Type paramType = parameters[i].ParameterType;

                Expression paramAccessorExp = Expression.ArrayIndex(param, index);

                Expression paramCastExp =
                    Expression.Convert(paramAccessorExp, paramType);

                argsExp[i] = paramCastExp;
            }

            //newして返すだけのラムダ式を作ります
            NewExpression newExp = Expression.New(ctor, argsExp);

            LambdaExpression lambda =
                Expression.Lambda(typeof(ObjectActivator), newExp, param);

            // Compilation is the costly step and happens once per registered class.
            return (ObjectActivator)lambda.Compile();
        }
    }

    /// <summary>
    /// AllowMultiple lets one class register for several entity types. Each attribute gets its own
    /// ConsumerCreator.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ConsumerTypeAttribute : System.Attribute
    {
        public Type ConsumerType { get; set; }

        public ConsumerTypeAttribute(Type type)
        {
            ConsumerType = type;
        }
    }

    public static class ConsumerContainer
    {
        /// <summary>
        /// The key is the entity type named in an attribute. The value is the creators of every
        /// class that named it.
        /// </summary>
        private static Dictionary<Type, List<ConsumerCreator>> _consumerTypeDictionary = new Dictionary<Type, List<ConsumerCreator>>();

        public static TResult Get<TResult, TValue>(TValue entity)
            where TResult : class, IConsumer
            where TValue : class
        {

            // The key lookup uses exactly the type GetActualType returns, so a base type
            // registered alone is never found for a subclass entity.
            if (entity != null && _consumerTypeDictionary.ContainsKey(entity.GetActualType()))
            {
                // Keeps creators whose class is TResult, derives from it or implements it as an
                // interface.
                var creators = _consumerTypeDictionary[entity.GetActualType()].Where(p => p.Type == typeof(TResult) ||
                                            p.Type.IsSubclassOf(typeof(TResult)) ||
                                            p.Type.GetInterfaces().Any(pInterface => pInterface == typeof(TResult)));

                // Two or more matches throw; zero matches fall through to null.
                if( creators.Count() > 1)
                {
                    throw new Exception("Consumer found more than 2.");
                }
                else
                {
                    var creator = creators.FirstOrDefault();

                    if (creator != null)
                    {
                        // The filter above guarantees the cast succeeds. SetData gives the new
                        // consumer the entity.
                        var result = creator.Create() as TResult;

                        result.SetData(entity);

                        return result;
                    }
                }
            }
            return null;
        }

        public static void Initialize(IEnumerable<Assembly> assemblies)
        {
            // Clearing first means a later Initialize replaces all earlier registrations instead
            // of adding to them.
            _consumerTypeDictionary.Clear();

            var currentAssembly = Assembly.GetExecutingAssembly().GetTypes();

            // Distinct stops this assembly's types being registered twice when a caller also
            // passes it.
            var types = assemblies.SelectMany(p => p.GetTypes()).Concat(currentAssembly).Distinct();

            foreach (var type in types)
            {
                foreach (ConsumerTypeAttribute attribute in type.GetCustomAttributes(typeof(ConsumerTypeAttribute), false))
                {
                    var convertor = new ConsumerCreator(type);

                    if (_consumerTypeDictionary.ContainsKey(attribute.ConsumerType))
                    {
                        _consumerTypeDictionary[attribute.ConsumerType].Add(convertor);
                    }
                    else
                    {
                        _consumerTypeDictionary.Add(attribute.ConsumerType, new List<ConsumerCreator> { convertor });
                    }
                }
            }
        }


        public static void Initialize(Assembly assembly)
        {
            Initialize(new List<Assembly> { assembly });
        }
    }
}
