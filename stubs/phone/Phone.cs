// Stand-in for the phone app, which is a device: plays the phone's part of the protocol on this
// machine. It listens for the video and sensor connections, announces itself (UDP) to the
// server's video port, answers the handshakes, sends its configuration, saves the JPEG frames it
// asks for, prints each command, sends sensor packets from the given angles, and ends both
// connections with 42.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace phone
{
    public class Phone
    {
        public String server = "127.0.0.1";
        public int videoPort = 7777, sensorPort = 5555, width = 1280, height = 720;
        // frames to take before ending, 0: until the server ends
        public int frames = 10;
        public String output = "frames";
        // yaw, pitch, roll of each sensor packet in turn, the last one held
        public List<float[]> angles = new List<float[]> { new float[3] };
        public bool announce = true;

        // what the phone got
        public String answer, reference;
        public List<int> commands = new List<int>();
        public List<String> saved = new List<String>();
        public bool sensorConnected;

        private volatile bool done;

        public static void Main(String[] args)
        {
            Phone phone = new Phone();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server": phone.server = args[++i]; break;
                    case "--video": phone.videoPort = int.Parse(args[++i]); break;
                    case "--sensor": phone.sensorPort = int.Parse(args[++i]); break;
                    case "--width": phone.width = int.Parse(args[++i]); break;
                    case "--height": phone.height = int.Parse(args[++i]); break;
                    case "--frames": phone.frames = int.Parse(args[++i]); break;
                    case "--out": phone.output = args[++i]; break;
                    case "--no-announce": phone.announce = false; break;
                    case "--angles":
                        phone.angles.Clear();
                        foreach (String triple in args[++i].Split(':'))
                        {
                            phone.angles.Add(Array.ConvertAll(triple.Split(','), float.Parse));
                        }
                        break;
                    default:
                        Console.Error.WriteLine("usage: phone [--server IP] [--video PORT] [--sensor PORT] [--width W] [--height H] [--frames N (0: until the server ends)] [--out FOLDER] [--angles Y,P,R:Y,P,R...] [--no-announce]");
                        Environment.Exit(2);
                        break;
                }
            }
            phone.run();
        }

        public void run()
        {
            Directory.CreateDirectory(output);
            TcpListener videoListener = new TcpListener(IPAddress.Any, videoPort);
            TcpListener sensorListener = new TcpListener(IPAddress.Any, sensorPort);
            videoListener.Start();
            sensorListener.Start();
            try
            {
                using (UdpClient udp = new UdpClient())
                {
                    while (!videoListener.Pending())
                    {
                        if (announce)
                        {
                            udp.Send(new byte[] { 1 }, 1, server, videoPort);
                        }
                        Thread.Sleep(200);
                    }
                }
                Socket video = videoListener.AcceptSocket();
                handshake(video);
                reference = Guid.NewGuid().ToString("N");
                video.Send(Encoding.UTF8.GetBytes(new JObject { { "width", width }, { "height", height }, { "ref", reference } }.ToString()));
                JObject json = readJson(video);
                answer = json.ToString();
                Console.WriteLine("answer (ref " + reference + "): " + answer);

                Thread sensorWorker = null;
                if ((String)json["sensorstream"] != "none")
                {
                    Socket sensor = sensorListener.AcceptSocket();
                    handshake(sensor);
                    sensorConnected = true;
                    Console.WriteLine("sensor connected");
                    sensorWorker = new Thread(() => sendSensor(sensor));
                    sensorWorker.Start();
                }
                takeFrames(video);
                done = true;
                if (sensorWorker != null)
                {
                    sensorWorker.Join();
                }
                video.Close();
            }
            finally
            {
                done = true;
                videoListener.Stop();
                sensorListener.Stop();
            }
        }

        // version byte back; SHA1 of "null" and the salt's decimal text
        private static void handshake(Socket socket)
        {
            byte[] version = readFully(socket, 1);
            socket.Send(version);
            byte salt = readFully(socket, 1)[0];
            using (SHA1 sha = SHA1.Create())
            {
                socket.Send(sha.ComputeHash(Encoding.UTF8.GetBytes("null" + salt)));
            }
        }

        private static JObject readJson(Socket socket)
        {
            StringBuilder text = new StringBuilder();
            byte[] buffer = new byte[4096];
            while (true)
            {
                int count = socket.Receive(buffer);
                if (count <= 0)
                {
                    throw new IOException("server closed before its answer");
                }
                text.Append(Encoding.UTF8.GetString(buffer, 0, count));
                try
                {
                    return JObject.Parse(text.ToString());
                }
                catch (Newtonsoft.Json.JsonReaderException)
                {
                }
            }
        }

        // asks for frames one byte at a time: a value of 1 << 24 or more is a command
        private void takeFrames(Socket video)
        {
            try
            {
                while (frames == 0 || saved.Count < frames)
                {
                    video.Send(new byte[] { 1 });
                    byte[] header = readFully(video, 4);
                    int value = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                    if (value >= 1 << 24)
                    {
                        commands.Add(value);
                        Console.WriteLine("command " + (value >> 24) + " value " + (value & 0xFFFFFF));
                        continue;
                    }
                    String path = Path.Combine(output, "frame" + saved.Count + ".jpg");
                    File.WriteAllBytes(path, readFully(video, value));
                    saved.Add(path);
                    Console.WriteLine("frame " + path + " (" + value + " bytes)");
                }
                video.Send(new byte[] { 42 });
            }
            catch (Exception e)
            {
                Console.WriteLine("video ended: " + e.Message);
            }
        }

        private void sendSensor(Socket sensor)
        {
            try
            {
                for (int i = 0; !done; i++)
                {
                    float[] angle = angles[Math.Min(i, angles.Count - 1)];
                    byte[] packet = new byte[31];
                    packet[0] = 33;
                    for (int axis = 0; axis < 3; axis++)
                    {
                        BitConverter.GetBytes(angle[axis]).CopyTo(packet, 13 + 4 * axis);
                    }
                    packet[28] = packet[29] = packet[30] = 127;
                    sensor.Send(packet);
                    Thread.Sleep(20);
                }
                byte[] end = new byte[31];
                end[0] = 42;
                sensor.Send(end);
            }
            catch (Exception e)
            {
                Console.WriteLine("sensor ended: " + e.Message);
            }
            sensor.Close();
        }

        private static byte[] readFully(Socket socket, int length)
        {
            byte[] data = new byte[length];
            for (int read = 0; read < length;)
            {
                int count = socket.Receive(data, read, length - read, SocketFlags.None);
                if (count <= 0)
                {
                    throw new IOException("connection closed");
                }
                read += count;
            }
            return data;
        }
    }
}
