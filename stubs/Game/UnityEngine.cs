// Stands in for Unity's scene objects: a GameObject holds components and child objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public sealed class GameObject
{
  private readonly List<Component> _components = new();
  private readonly List<GameObject> _children = new();

  public GameObject(GameObject? parent = null) => parent?._children.Add(this);

  public T AddComponent<T>() where T : Component, new()
  {
    var component = new T { gameObject = this };
    _components.Add(component);
    Send(component, "Awake");
    return component;
  }

  public static void Destroy(GameObject gameObject)
  {
    foreach (var component in gameObject.Components(typeof(Component)))
      Send(component, "OnDestroy");
  }

  // Depth first: this object's components in the order added, then each child's.
  internal IEnumerable<Component> Components(Type type) =>
    _components.Where(type.IsInstanceOfType).Concat(_children.SelectMany(child => child.Components(type)));

  // Unity finds these messages by name, whatever their access.
  private static void Send(Component component, string message) =>
    component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
}

public class Component
{
  public GameObject gameObject { get; internal set; } = null!;

  public Component[] GetComponentsInChildren(Type type, bool includeInactive) => gameObject.Components(type).ToArray();
}

public class MonoBehaviour : Component
{
}
