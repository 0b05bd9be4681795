/*
 * Optional transform values, each serialized with Newtonsoft.Json under a lower camel-case key. A
 * null property means that transform was not given.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.View.Control;

namespace QuestNotesClientHtml.View.Main.Control
{
  public class TransformParam
  {
    [JsonProperty("rotateX")]
    public double? RotateX { get; set; }

    [JsonProperty("rotateY")]
    public double? RotateY { get; set; }

    [JsonProperty("translateX")]
    public double? TranslateX { get; set; }

    [JsonProperty("translateY")]
    public double? TranslateY { get; set; }

    [JsonProperty("perspective")]
    public double? Perspective { get; set; }

    [JsonProperty("skewY")]
    public double? SkewY { get; set; }

    [JsonProperty("skewX")]
    public double? SkewX { get; set; }

    [JsonProperty("scaleX")]
    public double? ScaleX { get; set; }

    /// <summary>
    /// The property is spelled SclaeY, but it serializes under the key "scaleY".
    /// </summary>
    [JsonProperty("scaleY")]
    public double? SclaeY { get; set; }
  }
}
