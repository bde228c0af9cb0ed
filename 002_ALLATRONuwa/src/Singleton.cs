/*
 * Builds one instance per T lazily through reflection. GetInstance reads a property on a nested
 * static class; on first access it requires that T has no public instance constructor, then calls
 * T's parameterless non-public constructor and caches the result. Later calls return the cached
 * object.
 */
using System;
using System.Reflection;
using UnityEngine;

//======================================================================
//非Mono类单例
//用InnerClass创建单例
//======================================================================
namespace ALLATRO.Nuwa
{
    /// <summary> 
    /// 继承<see cref="ALLATRO.Nuwa.Singleton{T}" />类使用; 
    /// 本类代表 T类的静态实例; 
    /// 使用方式：<code>class MyClass ： ALLATRO.Nuwa.Singleton{MyClass}</code>
    /// </summary>
    /// <typeparam name="T"> 表示使用该单例的类本身，必须使用自身类为泛型参数</typeparam>
    public abstract class Singleton<T> where T : Singleton<T>
    {
        /// <summary> 保护构造 </summary>
        protected Singleton()
        {

        }
    }

    /// <summary> 
    /// 继承<see cref="ALLATRO.Nuwa.InnerClassSingleton{T}" />
    /// 本类代表 T类的静态实例; 实例化在本类，但使用的是T自身，
    /// 使用方式：<code>class MyClass ： ALLATRO.Nuwa.InnerClassSingleton{MyClass}</code>
    /// </summary>
    /// <typeparam name="T"> 表示使用该单例的类本身，必须使用自身类为泛型参数</typeparam>
    public abstract class InnerClassSingleton<T> : Singleton<T> where T : InnerClassSingleton<T>
    {
        /// <summary> 保护构造； </summary>
        protected InnerClassSingleton()
        {

        }

        /// <summary> 内部类的程序集私有实例属性； 也要保护构造 </summary>
        private static class InnerClass
        {
            /// <summary> 程序集私有实例属性；</summary>
            public static T Instance
            {
                get
                {
                    // The object is built only on the first access, and each later access returns
                    // the same reference.
                    if (m_instance == null)
                    {
                        ConstructorInfo[] constors;
                        // 动态创建类型T的实例对象
                        Type type = typeof(T);

                        // 所有公共构造 不可实例化
                        constors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
                        // Any public instance constructor, with or without parameters, makes every
                        // access throw.
                        if (constors.Length != 0)
                            throw new Exception("Singleton cannot have Public Constructor()!");

                        // 获取构造、查找非公共构造 
                        constors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
                        // Only a non-public constructor with no parameters qualifies, so a
                        // subclass whose only constructor takes arguments makes every access
                        // throw.
                        ConstructorInfo ctor = Array.Find(constors, c => c.GetParameters().Length == 0);

                        if (ctor == null)
                            throw new Exception(type.Name + "：Non-public Constructor() not found!");

                        // 由于构造方法本身就是非公有，所以直接使用构造器实例的Invoke是调用不到的；但可强制启动执行构造调用 
                        m_instance = ctor.Invoke(null) as T;
                    }
                    return m_instance;
                }
            }
            /// <summary>
            /// Being a static field of a generic type, it exists once for each closed T.
            /// </summary>
            private static T m_instance = null;
        }


        /// <summary>
        /// Returns the shared instance, creating it on the first call.
        /// </summary>
        public static T GetInstance()
        {
            return InnerClass.Instance;
        }
    }
}
