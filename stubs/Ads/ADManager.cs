// Stand-in for the ad service: no ad is ever shown.
using System;
using System.Reflection;
using UnityEngine;

public class ADManager
{
    static ADManager instance;

    public static ADManager Instance
    {
        get { return instance ?? (instance = new ADManager()); }
    }

    public int ysShown; // calls of ShowYS

    public void ShowYS()
    {
        ysShown++;
    }

    /// <summary>
    /// The rewarded video counts as watched at once: calls methodName (public or private) on the
    /// first script of the active object objectName that has it, with true for a first parameter
    /// named isRewarded and default values for the rest. Nothing if either is missing.
    /// </summary>
    public void ShowVideo(string placement, string objectName, string methodName)
    {
        GameObject target = GameObject.Find(objectName);
        if (target == null)
            return;
        foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
            foreach (MethodInfo method in script.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (method.Name != methodName)
                    continue;
                ParameterInfo[] ps = method.GetParameters();
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    args[i] = i == 0 && ps[i].Name == "isRewarded" ? true
                        : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                method.Invoke(script, args);
                return;
            }
    }
}
