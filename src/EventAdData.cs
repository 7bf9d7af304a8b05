/// <summary>
/// Raised when the house-ads feed has been read.
/// </summary>
public delegate void EventAdData();

/// <summary>
/// Raised when an advert's image is ready.
/// </summary>
public delegate void EventAdImage(string slotId);
