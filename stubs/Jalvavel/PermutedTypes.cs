// Stand-in for the permuted types of the protection runtime that 011_SlpsEngine and 012_Stores build on.
// Declarations only, with the members their users call; compiled into the Jalvavel assembly.
using System;
using System.Runtime.Serialization;

/// <summary>The product id handed to the local licence stores.</summary>
public sealed class r2070_zaldarix
{
}

/// <summary>A store whose folder for a product is set up and taken down.</summary>
public interface G2070_zaldarix
{
    void Initialize(r2070_zaldarix productId);
    bool Uninitialize(r2070_zaldarix productId);
}

/// <summary>A store that hands out named configuration folders.</summary>
public interface U2070_zaldarix
{
    string GetFolder(r2070_zaldarix productId, string name);
}

/// <summary>A store that checks it is set up for a product.</summary>
public interface f2070_zaldarix
{
    void Verify(r2070_zaldarix productId);
}

public interface w2070_zaldarix
{
}

public interface J2070_zaldarix
{
}

public interface Q2070_zaldarix
{
}

public interface KK2070_zaldarix
{
}

/// <summary>Base of the engine's licence exceptions.</summary>
[Serializable]
public class ny2070_zaldarix : Exception
{
    public ny2070_zaldarix(string message) : base(message) { }

    protected ny2070_zaldarix(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
