/*
 * Writes map data for YamlDotNet in a compact form. An int[][] becomes a block list whose rows are
 * flow lists. SchemaMapLayerPoint values become flow mappings, placed in a block list when they
 * come as an array. Accepts matches exact types only, so any other type goes through the default
 * serializer. ReadYaml throws, so the converter works only for writing, which is how MapConverter
 * uses it.
 */
using System;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;


sealed class YamlFlowStyleSequenceTypeConverter : IYamlTypeConverter
{
    private static readonly Type Type2DSeqInt = typeof(int[][]);
    private static readonly Type TypeSeqPoint = typeof(SchemaMap.SchemaMapLayerPoint[]);
    private static readonly Type TypePoint = typeof(SchemaMap.SchemaMapLayerPoint);


    public bool Accepts(Type type)
    {
        return type == Type2DSeqInt || type == TypeSeqPoint || type == TypePoint;
    }

    public object ReadYaml(IParser parser, Type type)
    {
        throw new NotSupportedException();
    }

    public void WriteYaml(IEmitter emitter, object value, Type type) {

        if (type == Type2DSeqInt)
        {
            WriteYaml_Type2DSeqInt(emitter, (int[][])value);
        }
        else if(type == TypeSeqPoint)
        {
            WriteYaml_TypeSeqPoint(emitter, (SchemaMap.SchemaMapLayerPoint[])value);
        } else if (type == TypePoint)
        {
            WriteYaml_TypePoint(emitter, (SchemaMap.SchemaMapLayerPoint)value);
        }
    }

    /// <summary>
    /// Example: {{0,1},{2,3}} is emitted as two lines, - [0, 1] and - [2, 3].
    /// </summary>
    private void WriteYaml_Type2DSeqInt(IEmitter emitter, int[][] obj)
    {
        emitter.Emit(new SequenceStart(null, null, false, SequenceStyle.Block));

        for (int k = 0; k < obj.Length; k++)
        {
            emitter.Emit(new SequenceStart(null, null, false, SequenceStyle.Flow));

            for(int i =0; i < obj[k].Length; i++)
            {
                emitter.Emit(new Scalar(null, obj[k][i].ToString()));

            }

            emitter.Emit(new SequenceEnd());
        }
        emitter.Emit(new SequenceEnd());
    }


    private void WriteYaml_TypeSeqPoint(IEmitter emitter, SchemaMap.SchemaMapLayerPoint[] obj)
    {
        emitter.Emit(new SequenceStart(null, null, false, SequenceStyle.Block));

        for (int k = 0; k < obj.Length; k++)
        {
            // Each element goes back through WriteYaml with TypePoint, so array items get the same
            // flow mapping as a single point.
            WriteYaml(emitter, obj[k], TypePoint);
        }
        emitter.Emit(new SequenceEnd());

    }
    /// <summary>
    /// Keys are written only when set: obj when not null, dur when zero or more, and x and y only
    /// when greater than zero, so a zero coordinate is omitted. Example: obj "a", dur -1, x 3, y 0
    /// gives {obj: a, x: 3}.
    /// </summary>
    private void WriteYaml_TypePoint(IEmitter emitter, SchemaMap.SchemaMapLayerPoint obj)
    {
        emitter.Emit(new MappingStart(null, null, false, MappingStyle.Flow));

        if (obj.obj != null)
        {
            emitter.Emit(new Scalar(null, "obj"));
            emitter.Emit(new Scalar(null, obj.obj));
        }

        if (obj.dur >=0)
        {
            emitter.Emit(new Scalar(null, "dur"));
            emitter.Emit(new Scalar(null, obj.dur.ToString()));
        }
        if (obj.x > 0)
        {
            emitter.Emit(new Scalar(null, "x"));
            emitter.Emit(new Scalar(null, obj.x.ToString()));
        }
        if (obj.y > 0)
        {
            emitter.Emit(new Scalar(null, "y"));
            emitter.Emit(new Scalar(null, obj.y.ToString()));
        }

        emitter.Emit(new MappingEnd());

    }

}
