// Stand-in for a MongoDB server, for running and testing HealthyPlusLog where no MongoDB can be installed.
// It speaks the wire protocol on 127.0.0.1 (OP_QUERY for the first isMaster, OP_MSG after) and keeps its
// collections in memory. It covers what the driver sends for this service: hello/isMaster, insert, find
// (filter, sort, skip, limit), aggregate as CountDocuments sends it ($match then a counting $group) and
// distinct. Filters: top-level fields ANDed, each an equality or $gte and $lte.
using System.Net;
using System.Net.Sockets;
using System.Text;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoDbStub;

public static class MongoServer
{
    private static readonly Dictionary<string, List<BsonDocument>> Collections = new();
    private static int _connections;

    public static async Task Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 27017);
        listener.Start();
        Console.WriteLine($"MongoDB stand-in listening on {listener.LocalEndpoint}");
        await Run(listener);
    }

    /// <summary>Accepts connections on a started listener until the process ends.</summary>
    public static async Task Run(TcpListener listener)
    {
        while (true)
        {
            _ = Serve(await listener.AcceptTcpClientAsync(), Interlocked.Increment(ref _connections)).ContinueWith(t => Console.Error.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    private static async Task Serve(TcpClient client, int connectionId)
    {
        using var stream = client.GetStream();
        var length = new byte[4];
        while (true)
        {
            try
            {
                await stream.ReadExactlyAsync(length);
            }
            catch (EndOfStreamException)
            {
                return;
            }

            var message = new byte[BitConverter.ToInt32(length)];
            length.CopyTo(message, 0);
            await stream.ReadExactlyAsync(message.AsMemory(4));
            var opCode = BitConverter.ToInt32(message, 12);
            var position = 20;
            var command = new BsonDocument();
            if (opCode == 2004)
            {
                while (message[position++] != 0)
                {
                }

                position += 8;
                command = ReadDocument(message, ref position);
            }
            else
            {
                var sequences = new BsonDocument();
                while (position < message.Length)
                {
                    if (message[position++] == 0)
                    {
                        command = ReadDocument(message, ref position);
                        continue;
                    }

                    var end = position + BitConverter.ToInt32(message, position);
                    var start = position += 4;
                    while (message[position++] != 0)
                    {
                    }

                    var name = Encoding.UTF8.GetString(message, start, position - start - 1);
                    var documents = new BsonArray();
                    while (position < end)
                    {
                        documents.Add(ReadDocument(message, ref position));
                    }

                    sequences[name] = documents;
                }

                command.Merge(sequences);
            }

            BsonDocument reply;
            lock (Collections)
            {
                reply = Execute(command, connectionId);
            }

            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            writer.Write(0);
            writer.Write(0);
            writer.Write(BitConverter.ToInt32(message, 4));
            writer.Write(opCode == 2004 ? 1 : 2013);
            writer.Write(0);
            if (opCode == 2004)
            {
                writer.Write(0L);
                writer.Write(0);
                writer.Write(1);
            }
            else
            {
                writer.Write((byte)0);
            }

            writer.Write(reply.ToBson());
            output.Position = 0;
            writer.Write((int)output.Length);
            await stream.WriteAsync(output.ToArray());
        }
    }

    private static BsonDocument ReadDocument(byte[] message, ref int position)
    {
        var length = BitConverter.ToInt32(message, position);
        var document = BsonSerializer.Deserialize<BsonDocument>(message[position..(position + length)]);
        position += length;
        return document;
    }

    private static BsonDocument Execute(BsonDocument command, int connectionId)
    {
        var name = command.GetElement(0).Name.ToLowerInvariant();
        if (name is "hello" or "ismaster")
        {
            return new BsonDocument { { "ismaster", true }, { "helloOk", true }, { "maxWireVersion", 17 }, { "connectionId", connectionId }, { "ok", 1 } };
        }

        var ns = $"{command["$db"]}.{command[0]}";
        if (!Collections.TryGetValue(ns, out var collection))
        {
            Collections[ns] = collection = new List<BsonDocument>();
        }

        switch (name)
        {
            case "insert":
                var documents = command["documents"].AsBsonArray.Select(s => s.AsBsonDocument).ToList();
                collection.AddRange(documents);
                return new BsonDocument { { "n", documents.Count }, { "ok", 1 } };
            case "find":
                IEnumerable<BsonDocument> found = Filter(collection, command.GetValue("filter", new BsonDocument()).AsBsonDocument);
                if (command.TryGetValue("sort", out var sort))
                {
                    found = found.Order(Comparer<BsonDocument>.Create((a, b) => sort.AsBsonDocument
                        .Select(s => s.Value.ToInt32() * Field(a, s.Name).CompareTo(Field(b, s.Name))).FirstOrDefault(s => s != 0)));
                }

                found = found.Skip(command.GetValue("skip", 0).ToInt32());
                var limit = command.GetValue("limit", 0).ToInt32();
                return Cursor(ns, limit > 0 ? found.Take(limit) : found);
            case "aggregate":
                var pipeline = command["pipeline"].AsBsonArray.Select(s => s.AsBsonDocument).ToList();
                var match = pipeline.FirstOrDefault(s => s.Contains("$match"))?["$match"].AsBsonDocument ?? new BsonDocument();
                var count = Filter(collection, match).Count();
                var group = pipeline.Last()["$group"].AsBsonDocument;
                return Cursor(ns, count == 0 ? [] : [new BsonDocument { { "_id", group["_id"] }, { group.GetElement(1).Name, count } }]);
            case "distinct":
                var key = command["key"].AsString;
                var values = Filter(collection, command.GetValue("query", new BsonDocument()).AsBsonDocument)
                    .Where(s => s.Contains(key)).Select(s => s[key]).Distinct();
                return new BsonDocument { { "values", new BsonArray(values) }, { "ok", 1 } };
            default:
                return new BsonDocument { { "ok", 0 }, { "errmsg", $"no such command: '{name}'" }, { "code", 59 } };
        }
    }

    private static BsonDocument Cursor(string ns, IEnumerable<BsonDocument> batch)
    {
        return new BsonDocument { { "cursor", new BsonDocument { { "firstBatch", new BsonArray(batch) }, { "id", 0L }, { "ns", ns } } }, { "ok", 1 } };
    }

    private static BsonValue Field(BsonDocument document, string name) => document.GetValue(name, BsonNull.Value);

    private static IEnumerable<BsonDocument> Filter(List<BsonDocument> collection, BsonDocument filter)
    {
        return collection.Where(document => filter.All(condition =>
        {
            var value = Field(document, condition.Name);
            if (condition.Value is not BsonDocument operators || !operators.Names.All(s => s.StartsWith('$')))
            {
                return value.CompareTo(condition.Value) == 0;
            }

            return operators.All(s => (value.BsonType == s.Value.BsonType || (value.IsNumeric && s.Value.IsNumeric)) && s.Name switch
            {
                "$gte" => value.CompareTo(s.Value) >= 0,
                "$lte" => value.CompareTo(s.Value) <= 0,
                _ => throw new NotSupportedException(s.Name)
            });
        }));
    }
}
