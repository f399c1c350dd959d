using ZalviZo;
using PicnicRestClient;
using UnityEngine;

/// <summary>
/// Used for web-player builds
/// </summary>
public class WebPlayerFileSystem : FileSystemProvider {}
