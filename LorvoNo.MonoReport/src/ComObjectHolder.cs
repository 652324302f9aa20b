/*
 * Wraps one COM object so that a using block releases it through ComReleaser; Dispose clears the
 * field before releasing, so a later GetValue returns null.
 */
using System;

internal sealed class ComObjectHolder<T> : IDisposable where T : class
{
    private T _value;

    public ComObjectHolder(T value)
    {
        SetValue(value);
    }

    public T GetValue()
    {
        return _value;
    }

    private void SetValue(T value)
    {
        _value = value;
    }

    public void Dispose()
    {
        T value = GetValue();
        SetValue(default(T));
        ComReleaser.ReleaseCom(value);
    }
}
