/*
 * Adapts a Jint engine to IEngine by calling the script's global BeforeQuery, AfterQuery,
 * BeforeCut and AfterCut functions with the text and ImeEngine instance. Script errors are logged
 * and replaced with fallback values, so a faulty script does not stop query or cut handling.
 */
using Jint;
using System;

namespace VelmeRix;

public class JsEngine : IEngine
{
    Engine? _engine = null;
    public JsEngine(Engine engine)
    {
        _engine = engine;
    }    


    public string BeforeQuery(string text, ImeEngine instance)
    {
        try
        {
            // A null engine gives null, while any exception from the call or the string conversion
            // is logged and gives an empty string.
            return _engine?.Invoke("BeforeQuery", text, instance)?.AsString();
        }
        catch (Exception ex)
        {
            ConfigManager.Logger?.Log("【BeforeQuery】执行失败!", ex);
        }
        return string.Empty;
    }

    public void AfterQuery(string text, ImeEngine instance)
    {
        try
        {
            _engine?.Invoke("AfterQuery", text, instance);
        }
        catch (Exception ex)
        {
            ConfigManager.Logger?.Log("【AfterQuery】执行失败!", ex);
        }
    }

    public bool BeforeCut(string text, ImeEngine instance)
    {
        try
        {
            // Defaults to true when no engine is set, the result is null, or the call fails.
            return _engine?.Invoke("BeforeCut", text, instance)?.AsBoolean() ?? true;
        }
        catch (Exception ex)
        {
            ConfigManager.Logger?.Log("【BeforeCut】执行失败!", ex);
        }
        return true;
    }

    public void AfterCut(string text, ImeEngine instance)
    {
        try
        {
            _engine?.Invoke("AfterCut", text, instance);
        }
        catch (Exception ex)
        {
            ConfigManager.Logger?.Log("【AfterCut】执行失败!", ex);
        }
    }
}
