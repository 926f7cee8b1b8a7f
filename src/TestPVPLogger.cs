/*
 * Exercises PVPLogger with sample data. Start opens a log for two sample players and then loads
 * logs through PVPLogLoader. Update reports one sample turn per second before ending the game.
 */
using UnityEngine;

public class TestPVPLogger : MonoBehaviour
{
    PVPLogger logger;
    PVPLogLoader logPlayer;

    int i;

    float cum;
    bool isEnd;

    // Use this for initialization
    void Start()
    {
        logger = new PVPLogger(gameObject);
        
        SchemaPlayer p0 = new SchemaPlayer();
        p0.name = "hellome2";
        p0.avatar = "http://";
        p0.country = "us";
        SchemaPlayer p1 = new SchemaPlayer();
        p1.name = "helloop";
        p1.avatar = "http://";
        p1.country = "br";
        logger.Start(2, 1, "abcd", 3, 2,100, 1, 2, p0, p1);

        logPlayer = new PVPLogLoader(gameObject);
        logPlayer.Load();
    }

    // Update is called once per frame
    void Update()
    {
        // A report fires once cum passes one second, and cum then resets. The fourth report lifts
        // i to 4, so End is called with win and allclear, and isEnd blocks every later report.
        cum += Time.deltaTime;

        if (cum > 1f)
        {
            if (isEnd == true)
                return;

            logger.Report(true, 2, 3, false);  
            i++;

            if(i > 3)
            {
                logger.End(PVPLogger.GameResult.win, PVPLogger.GameReason.allclear);
                isEnd = true;
                return;
            }
            cum = 0;
        }
    }
}
