/*
 * Hands Nancy the fixed root path passed in at construction. The explicit GetType simply forwards
 * to the object's own GetType.
 */
using System;
using Nancy;
public class SelfHostRootPathProvider : IRootPathProvider, IHideObjectMembers
{
    private string rootPath;
    public SelfHostRootPathProvider(string rootPath)
    {
        this.rootPath = rootPath;
    }
    public string GetRootPath()
    {
        return rootPath;
    }
    Type IHideObjectMembers.GetType()
    {
        return GetType();
    }
}
