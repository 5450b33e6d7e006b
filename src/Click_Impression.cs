/// <summary>
/// Marks an ad analytics event as an impression or a click.
/// </summary>
public enum Click_Impression
{
    impression,
    click
}
