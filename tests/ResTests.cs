using UnityEngine;
using Xunit;

public class ResTests
{
    [Fact]
    public void ADumpedPrefabIsServedAgainFromTheCache()
    {
        const string path = "Prefabs/Toast";
        // a toast of an earlier test that went with its scene was never dumped: its references go first
        while (Res.PendingResources.ContainsKey(path)) Res.Dump(Res.Prefabs.TOAST, null);
        Object first = Res.Load(Res.Prefabs.TOAST);
        Assert.NotNull(first);
        Assert.Same(first, Res.Load(Res.Prefabs.TOAST));
        // Two loads of the same path give two references to one object.
        Assert.Equal(2, Res.PendingResources[path].reference);

        // The first dump leaves one reference, so the path stays pending.
        Assert.True(Res.Dump(Res.Prefabs.TOAST, null));
        Assert.True(Res.PendingResources.ContainsKey(path));
        // The last dump removes the path from the pending list and keeps the object in the cache.
        Assert.True(Res.Dump(Res.Prefabs.TOAST, null));
        Assert.False(Res.PendingResources.ContainsKey(path));
        Assert.Contains(Res.CachedResource, c => c != null && c.name == path);

        // Loading again takes the same object out of the cache, with one reference.
        Assert.Same(first, Res.Load(Res.Prefabs.TOAST));
        Assert.DoesNotContain(Res.CachedResource, c => c != null && c.name == path);
        Assert.Equal(1, Res.PendingResources[path].reference);
        // The last reference is dumped so the next test starts clean.
        Assert.True(Res.Dump(Res.Prefabs.TOAST, null));
    }
}
