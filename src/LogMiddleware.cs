/*
 * Middleware that writes each action's type to the Unity console, prefixed by a tag (default
 * "LogMiddleware"), then runs the rest of the chain and waits for it.
 */
using UnityEngine;
using System.Collections;

public class LogMiddleware : UFMiddleware
{

    private string tag = "LogMiddleware";
    public LogMiddleware(string tag)
    {
        this.tag = tag;
    }

    public LogMiddleware()
    {

    }

    /**
     * LogMiddleware
     *
     * @return IEnumerator
     */
    public override IEnumerator Execute(UFAction action)
    {
        // log here
        Debug.Log(tag + ":action:" + action.Type);
        
        // then dispatch it's next
        yield return UFDispatcher.RunCoroutine(Next(action));
    }
}
