// Stand-in for Unity's Android Java bridge (AndroidJavaObject) and for the game's own Java plugin
// velvezo.LanguageExtractor. AndroidJavaObject creates the C# stand-in of the Java class it names
// and calls its methods by name; for any other class it throws, as it does where that class is
// not there.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private static readonly Dictionary<string, Type> javaClasses = new Dictionary<string, Type>
        {
            { "velvezo.LanguageExtractor", typeof(velvezo.LanguageExtractor) },
        };

        private readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (!javaClasses.TryGetValue(className, out Type type))
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            instance = Activator.CreateInstance(type, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            MethodInfo method = instance.GetType().GetMethod(methodName);
            if (method == null)
                throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            return (T)method.Invoke(instance, args);
        }
    }
}

namespace velvezo
{
    /// <summary>Answers the device's locale with this machine's: LC_ALL, else LANG (zh_TW.UTF-8 gives zh_TW).</summary>
    public class LanguageExtractor
    {
        public string GetSystemLanguage()
        {
            string locale = Environment.GetEnvironmentVariable("LC_ALL");
            if (string.IsNullOrEmpty(locale))
                locale = Environment.GetEnvironmentVariable("LANG");
            if (string.IsNullOrEmpty(locale))
                return "en_US";
            return locale.Split('.', '@')[0];
        }
    }
}
