using System;
using Toolbox.UriTools;

var uri = BuildUri.FromHost("example.com").SetPath("search").AddOrReplaceParam("q", "uri tools").Please();
Console.WriteLine(uri.AbsoluteUri);
Console.WriteLine(uri.AbsoluteUri.CheckUri().IsHttp().HasPath("/search").HasParam("q", With.Value("uri tools")).ToString());
