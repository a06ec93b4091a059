/*
 * Handles contacts between the pieces of a merge game. Two pieces whose shared tag is listed in
 * GM._cubeLevel merge into one piece of double the value at their midpoint. A "bomb" piece clears
 * listed pieces within 1.5 units, and a "mage" piece merges with any listed piece or turns into a
 * 2 on a wall. Every outcome goes through addRecord for score, level, progress bar and
 * PlayerPrefs, and createNewCube spawns the result. The shared state is the GM component on the
 * first "InnerBox" object: _cubesInBox, _score, lv, isCashGetting and compoundNum. The AorB flag
 * of JavaAndUnity._instance switches between reward scoring with server posts and plain one-point
 * scoring.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using UnityEngine.UI;
using System;
using System.Text;
/// <summary>
/// Attached to each piece; its tag is either a number string such as "64", or "bomb" or "mage".
/// </summary>
public class Collider : MonoBehaviour
{
    /// <summary>
    /// Instance ID cached in Start and matched against _cubesInBox entries to find this piece's own
    /// entry.
    /// </summary>
    private int id;
    /// <summary>
    /// Once set, every branch of OnCollisionEnter that needs it being clear is skipped, so a
    /// consumed piece reacts to no further contact.
    /// </summary>
    private bool isCollider = false;
    private bool isCreate = false;
    /// <summary>
    /// Set when a bomb detonates against a wall, so a second wall contact does not detonate it
    /// again.
    /// </summary>
    private bool isBombed;
    /// <summary>
    /// Set when a wildcard turns into a 2 on a wall, so that conversion runs at most once.
    /// </summary>
    private bool isMeage;
    /// <summary>
    /// Public so the partner piece's flag can be set too; the partner's own callback for the same
    /// contact then skips the duplicate item-use post.
    /// </summary>
    public bool isSendReqMeage;
    private bool isMotion;
    private float MotionSpeed;
    AudioSource SoundPlayer;
    void Start()
    {
        // Cached at Start so later code can compare IDs after Destroy has been queued on this
        // object.
        id = gameObject.GetInstanceID();
    }
    
    /// <summary>
    /// Maps value 0..1 onto start..end along a sine ease-in: value 0 gives start, value 1 gives
    /// end. For example, start 0, end 10, value 0.5 gives -10*cos(pi/4)+10 ≈ 2.93, so progress is
    /// slow at first.
    /// </summary>
    public static float easeInSine(float start, float end, float value)
    {
        end -= start;
        return -end * Mathf.Cos(value / 1.0f * (Mathf.PI * 0.5f)) + end + start;
    }

    /// <summary>
    /// Hands this piece's world position to GM.cashAddFinish; callers set GM.isCashGetting first so
    /// overlapping events start only one cash add.
    /// </summary>
    void checkMoney() {
        Vector3 position = transform.position;
        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().cashAddFinish(position);
    }
    // 获得积分
    void addRecord(int addScore) {

        // curLevelScore is the same running total as curScore, so the label shows the whole score
        // over the next level's threshold. For example, a score of 30 and a threshold of 50 give
        // "30/50" and a progress fill of 0.6.
        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._score += addScore;
        Text _score = GameObject.FindGameObjectsWithTag("ScoreText")[0].GetComponent<Text>();
        int curScore = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._score;
        int curLevel = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().getLevel(curScore);
        int curLevelScore = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._score;
        Text _level = GameObject.FindGameObjectsWithTag("LevelText")[0].GetComponent<Text>();
        int nextLevelScore = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().getNextLevelScore(curLevel);

        _score.text = curLevelScore + "/" + nextLevelScore;
        _level.text = "Lv." + curLevel;

        float perc = (float)curLevelScore / (float)nextLevelScore;

        GameObject obj = GameObject.FindGameObjectsWithTag("Canvas")[0].transform.Find("ScoreProg").gameObject;
        obj.GetComponent<Image>().fillAmount = perc;

        // Compares against the stored level before overwriting it, so confetti plays only on the
        // call that crosses a level boundary.
        if (GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().lv < curLevel)
        {
            celebrate();
        }
        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().lv = curLevel;

        // Persists after every score change, so each merge writes PlayerPrefs.
        saveData();
    }
    /// <summary>
    /// Shows an Android toast through JNI; the toast is built inside runOnUiThread because Android
    /// widgets must be touched on the UI thread. A null str throws at ToString.
    /// </summary>
    void toastText(System.Object str ) {
        AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
        AndroidJavaObject context = jo.Call<AndroidJavaObject>("getApplicationContext");
        jo.Call("runOnUiThread", new AndroidJavaRunnable(delegate
        {
            AndroidJavaObject javastr = new AndroidJavaObject("java.lang.String", str.ToString());
            Toast.CallStatic<AndroidJavaObject>("makeText", context, javastr, Toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
        }));
    }


    /// <summary>
    /// Pushes score, threshold, level and fill fraction to the Android activity's static instance;
    /// any exception, for example when not running on Android, is caught and dropped.
    /// </summary>
    void sendToAndroid(int score,int nextLevelScore,int level,float perc) {
        try
        {
            AndroidJavaClass pluginClass = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            pluginClass.GetStatic<AndroidJavaObject>("instance").Call("showScoreLevel", score, nextLevelScore, level, perc);
        } catch (Exception) {
        }
        
    }

    void Update()
    {


    }

    /// <summary>
    /// Spawns the confetti prefab from Resources, plays its particles and the celebration sound
    /// (camera AudioSource index 2).
    /// </summary>
    void celebrate()
    {
        GameObject confetti = Instantiate(Resources.Load("Prefabs/Confetti") as GameObject);
        confetti.GetComponent<ParticleSystem>().Play();
        playCeleVoice();
    }


    /// <summary>
    /// Writes GM._score and GM.lv under the keys "score" and "lv".
    /// </summary>
    private void saveData()
    {
        PlayerPrefs.SetInt("score", GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._score);
        PlayerPrefs.SetInt("lv", GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().lv);
    }

    /// <summary>
    /// Destroys this piece after 0.01 s; it has an effect only when started with StartCoroutine.
    /// </summary>
    IEnumerator destroyLater()
    {
        yield return new WaitForSeconds(0.01f);
        Destroy(gameObject);
    }

    /// <summary>
    /// Unity calls this on both objects of a contact, so each branch must avoid handling the same
    /// pair twice. The same-tag merge uses the z comparison for that, and the bomb and wildcard
    /// paths use their flags.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {


        string mytag = transform.gameObject.tag;
        string othertag = collision.gameObject.tag;

        // The mergeable number tags; "bomb", "mage" and "Wall" are tested against this list to
        // tell plain pieces from special ones.
        string[] arr = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._cubeLevel;

        if (mytag == othertag && isCollider == false)
        {

            // Set before any other work, so a second contact arriving later does nothing here. Two
            // bombs or two wildcards leave it clear, so each can still detonate or merge later.
            isCollider = Array.IndexOf(arr, mytag) > -1;
            // Two wildcards: "mage" is not in the list, so isCollider stays false and no merge
            // happens. Only the item-use request is posted, once, and both pieces are marked.
            if (JavaAndUnity._instance.AorB && !isSendReqMeage && mytag == "mage" && othertag == "mage")
            {
                RequestServer._instance.Post_OPS(2, 1, MissionId.LEFTITEMUSE);
                isSendReqMeage = true;
                collision.gameObject.transform.GetComponent<Collider>().isSendReqMeage = true;
            }
            else if (isCollider)
            {
                playMergeVoice();
                try
                {
                    // Only the piece with the smaller z does the merge and destroys both, so one
                    // pair yields one new piece. With equal z neither side runs the merge.
                    if (transform.position.z < collision.transform.position.z)
                    {
                        // Doubling with wrap-around: 64 becomes 128, while 524288 becomes 1048576,
                        // which exceeds the cap and restarts at 2.
                        int newTagNum = int.Parse(mytag) * 2;
                        if (newTagNum > 524288)
                        {
                            newTagNum = 2;
                        }
                        // playMergeVoice above also vibrates when enabled, so a merge can vibrate
                        // twice.
                        if (vibrate())
                        {
                            Handheld.Vibrate();
                        }
                        // Reward mode scores singleOpsIntegral per merge and counts it in
                        // compoundNum; the else branch scores 1 and leaves compoundNum unchanged.
                        if(JavaAndUnity._instance.AorB){
                            if (gameObject)
                            {
                                // Unity defers Destroy to the end of the frame, so both transforms
                                // are still readable for the midpoint below.
                                Destroy(gameObject);
                                Destroy(collision.gameObject);
                                // Removes the first entry matching each ID so the list no longer
                                // holds destroyed pieces; an ID not in the list is simply skipped.
                                List<GameObject> cubesInBox = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._cubesInBox;
                                for (int i = 0; i < cubesInBox.Count; i++)
                                {
                                    if (id == cubesInBox[i].GetInstanceID())
                                    {
                                        cubesInBox.RemoveAt(i);
                                        break;
                                    }
                                }
                                for (int i = 0; i < cubesInBox.Count; i++)
                                {
                                    if (collision.gameObject.GetInstanceID() == cubesInBox[i].GetInstanceID())
                                    {
                                        cubesInBox.RemoveAt(i);
                                        break;
                                    }
                                }


                                // 先看cash是否允许加法
                                if (!GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting)
                                {
                                    // Raised before checkMoney so later events skip the cash add
                                    // while it is running.
                                    GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting = true;
                                    checkMoney();
                                }

                                GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().compoundNum++;
                                addRecord(GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().singleOpsIntegral);
                                // 合并后新物体的位置
                                float x = (transform.position.x + collision.transform.position.x) / 2;
                                float y = (transform.position.y + collision.transform.position.y) / 2;
                                float z = (transform.position.z + collision.transform.position.z) / 2;
                                // For example, pieces at (1,0,2) and (3,0,4) give the new piece at
                                // (2,0,3).
                                Vector3 pos = new Vector3(x, y, z);

                                float horizontalVelocity = 6.0f;
                                // createNewCube gives the new piece an upward speed of 6 and this
                                // forward speed.
                                createNewCube(newTagNum, pos, horizontalVelocity);
                            }
                        }
                        else{
                            if(gameObject){
                                Destroy(gameObject);
                                Destroy(collision.gameObject);
                                List<GameObject> cubesInBox = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._cubesInBox;
                                for (int i = 0; i < cubesInBox.Count; i++)
                                {
                                    if (id == cubesInBox[i].GetInstanceID())
                                    {
                                        cubesInBox.RemoveAt(i);
                                        break;
                                    }
                                }
                                for (int i = 0; i < cubesInBox.Count; i++)
                                {
                                    if (collision.gameObject.GetInstanceID() == cubesInBox[i].GetInstanceID())
                                    {
                                        cubesInBox.RemoveAt(i);
                                        break;
                                    }
                                }
                                // This branch scores before starting the cash check, the reverse
                                // of the reward branch.
                                addRecord(1);

                                // 先看cash是否允许加法
                                if (!GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting)
                                {
                                    GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting = true;
                                    checkMoney();
                                }

                                // 合并后新物体的位置
                                float x = (transform.position.x + collision.transform.position.x) / 2;
                                float y = (transform.position.y + collision.transform.position.y) / 2;
                                float z = (transform.position.z + collision.transform.position.z) / 2;
                                Vector3 pos = new Vector3(x, y, z);

                                float horizontalVelocity = 6.0f;
                                createNewCube(newTagNum, pos, horizontalVelocity);
                            }
                        }
                    }
                }
                catch (Exception exceptionMsg)
                {
                    // An exception here comes after both Destroy calls, so the pair vanishes with
                    // no replacement and only a log line remains.
                    Debug.Log("exception:" + exceptionMsg);
                }

            }

        }
        else if (mytag == "bomb" && isCollider == false && Array.IndexOf(arr, othertag) > -1)
        {
            // Set first so this bomb's later contacts in the same or following frames do not
            // detonate it again.
            isCollider = true;
            if (JavaAndUnity._instance.AorB){
                RequestServer._instance.Post_OPS(2, 2, MissionId.RIGHTITEMUSE);
            }
            GameObject explosion = Instantiate(Resources.Load("Prefabs/explosion") as GameObject);
            explosion.transform.position = transform.position;
            explosion.GetComponent<ParticleSystem>().Play();
            if (vibrate())
            {
                Handheld.Vibrate();
            }
            // Blast radius in world units; the same value is used for wall detonations.
            float dis = 1.5f;
            List<GameObject> cubesInBox = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._cubesInBox;
            playBombVoice();
            int allnum = 0;
            // Walks backwards so removing index i does not shift entries that are not yet visited.
            // If the bomb itself is in the list, its distance of 0 makes it destroyed and counted
            // too.
            for (int i = cubesInBox.Count - 1; i >= 0; i--)
            {
                if (Vector3.Distance(transform.position, cubesInBox[i].transform.position) <= dis)
                {
                    Destroy(cubesInBox[i]);
                    cubesInBox.Remove(cubesInBox[i]);
                    
                    // allnum accumulates singleOpsIntegral per destroyed piece; for example, 3
                    // pieces at 10 each give 30.
                    allnum += GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().singleOpsIntegral;




                }
            }

            if (JavaAndUnity._instance.GetAorB())
            {
                // Recovers the piece count from allnum (30/10 = 3) for compoundNum; a
                // singleOpsIntegral of 0 would throw a DivideByZeroException.
                GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().compoundNum += (allnum / GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().singleOpsIntegral);
                addRecord(allnum);
                // 先看cash是否允许加法
                if (!GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting)
                {
                    GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting = true;
                    checkMoney();
                }
            }
            else {
                // Plain mode scores one point per destroyed piece, the same count recovered by
                // division.
                addRecord(allnum / GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().singleOpsIntegral);
            }



        }
        else if (mytag == "bomb" && isCollider == false && othertag == "Wall" && !isBombed)
        {
            // A bomb below z -3.5 ignores the wall and stays armed for a later contact.
            if (transform.position.z < -3.5f)
            {
                return;
            }
            List<GameObject> cubesInBox = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._cubesInBox;
            bool isFound = false;
            // Finds and destroys the bomb's own entry; isBombed is set only when the bomb is
            // found, so a bomb missing from the list can hit the wall again.
            for (int i = cubesInBox.Count - 1; i >= 0; i--)
            {
                if (id == cubesInBox[i].GetInstanceID())
                {
                    isFound = true;
                    Destroy(cubesInBox[i]);
                    cubesInBox.Remove(cubesInBox[i]);
                    isBombed = true;
                    if (JavaAndUnity._instance.AorB){
                        RequestServer._instance.Post_OPS(2, 2, MissionId.RIGHTITEMUSE);
                    }
                    break;

                }
            }
            // Distances are still measured from this bomb's transform, which stays valid until the
            // end of the frame.
            for (int i = cubesInBox.Count - 1; i >= 0; i--)
            {
                float dis = 1.5f;
                if (Vector3.Distance(transform.position, cubesInBox[i].transform.position) <= dis)
                {
                    Destroy(cubesInBox[i]);
                    cubesInBox.Remove(cubesInBox[i]);
                    if (JavaAndUnity._instance.GetAorB())
                    {
                        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().compoundNum++;
                        // Unlike the piece-contact detonation, each cleared piece is scored by its
                        // own addRecord call, so every piece triggers a save and a level check.
                        addRecord(GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().singleOpsIntegral);

                        // 先看cash是否允许加法
                        if (!GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting)
                        {
                            GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting = true;
                            checkMoney();
                        }
                    }
                    else { 
                        addRecord(1);
                    }
                }
            }
            // The explosion effect and sound appear only if the bomb found itself in the list,
            // though nearby pieces were cleared either way.
            if (isFound)
            {
                GameObject explosion = Instantiate(Resources.Load("Prefabs/explosion") as GameObject);
                explosion.transform.position = transform.position;
                explosion.GetComponent<ParticleSystem>().Play();
                playBombVoice();
            }

        }
        else if (mytag == "mage" && isCollider == false && Array.IndexOf(arr, othertag) > -1)
        {
            // Set before anything else so this wildcard merges once even if it touches several
            // pieces.
            isCollider = true;
            if (JavaAndUnity._instance.AorB && !isSendReqMeage)
            {
                RequestServer._instance.Post_OPS(2, 1, MissionId.LEFTITEMUSE);
                isSendReqMeage = true;
                collision.gameObject.transform.GetComponent<Collider>().isSendReqMeage = true;
            }
            // The other piece's ID is kept for the list search below.
            int otherId = collision.gameObject.GetInstanceID();

            playMergeVoice();

            Destroy(gameObject);
            Destroy(collision.gameObject);
            if (vibrate())
            {
                Handheld.Vibrate();
            }
            List<GameObject> cubesInBox = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._cubesInBox;
            for (int i = 0; i < cubesInBox.Count; i++)
            {
                if (id == cubesInBox[i].GetInstanceID())
                {
                    cubesInBox.RemoveAt(i);
                    break;
                }
            }
            for (int i = 0; i < cubesInBox.Count; i++)
            {
                if (otherId == cubesInBox[i].GetInstanceID())
                {
                    cubesInBox.RemoveAt(i);
                    break;
                }
            }


            // 念术
            try
            {
                // The result doubles the other piece's value, so a wildcard on a 16 gives 32; the
                // wrap rule matches the plain merge.
                int newTagNum = int.Parse(othertag) * 2;
                if (newTagNum > 524288)
                {
                    newTagNum = 2;
                }
                // Scoring comes before the cash check here, for both modes.
                if (JavaAndUnity._instance.GetAorB() )
                {
                    GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().compoundNum++;
                    addRecord(GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().singleOpsIntegral);
                }
                else { 
                    addRecord(1);
                }
                    // 先看cash是否允许加法
                    if (!GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting)
                {
                    GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().isCashGetting = true;
                    checkMoney();
                }

                // 合并后新物体的位置
                float x = (transform.position.x + collision.transform.position.x) / 2;
                float y = (transform.position.y + collision.transform.position.y) / 2;
                float z = (transform.position.z + collision.transform.position.z) / 2;
                Vector3 pos = new Vector3(x, y, z);

                float horizontalVelocity = 6.0f;
                createNewCube(newTagNum, pos, horizontalVelocity);

            }
            catch (Exception exceptionMsg)
            {
                print("exception:" + exceptionMsg);
            }


        }
        else if (mytag == "mage" && isCollider == false && othertag == "Wall" && !isMeage)
		{
            // A wildcard that hits a wall below z -3.5 is ignored and stays free to merge later.
            if (transform.position.z < -3.5f)
            {
                return;
            }
            // Set before the conversion, so a wildcard that hits a wall turns into a 2 only once.
            isCollider = true;
            if (!isSendReqMeage)
            {
                if (JavaAndUnity._instance.AorB)
                {
                    RequestServer._instance.Post_OPS(2, 1, MissionId.LEFTITEMUSE);
                    isSendReqMeage = true;
                }
            }

            isMeage = true;
            // Only the wildcard is destroyed here; the wall stays.
            Destroy(gameObject);

            List<GameObject> cubesInBox = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._cubesInBox;
            print("cccmmm"+ cubesInBox.Count);
            for (int i = 0; i < cubesInBox.Count; i++)
            {
                if (id == cubesInBox[i].GetInstanceID())
                {
                    cubesInBox.RemoveAt(i);
                    break;
                }
            }


            // 念术
            try
            {
                // A wall conversion always spawns a 2; the cap check cannot change it.
                int newTagNum = 2;
                if (newTagNum > 524288)
                {
                    newTagNum = 2;
                }

                // 合并后新物体的位置
                Vector3 pos = transform.position;

                float horizontalVelocity = 6.0f;
                createNewCube(newTagNum, pos, horizontalVelocity);

            }
            catch (Exception exceptionMsg)
            {
                print("exception:" + exceptionMsg);
            }


        }
        else if (string.CompareOrdinal(mytag, othertag) != 0 && gameObject.GetComponent<Rigidbody>().velocity.z > 3)
        {
            try
            {
                // Needs both tags listed and this piece faster than the other; an other object
                // without a Rigidbody throws here, and the exception is caught.
                if (gameObject.GetComponent<Rigidbody>().velocity.z > collision.gameObject.GetComponent<Rigidbody>().velocity.z && Array.IndexOf(arr, othertag) > -1 && Array.IndexOf(arr, mytag) > -1)
                {
                    playKnockVoice();
                }
            }
            catch (Exception exceptionMsg)
            {
                print("exception:" + exceptionMsg);
            }

        }

    }
    private void playBombVoice()
    {
        // The camera's AudioSources are picked by index: 0 merge, 1 knock, 2 celebration, 3 bomb.
        // Fewer sources make this throw.
        AudioSource audio = (AudioSource)GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[3];
        if (musicOther()){
            audio.Play();
        }
    }

    private void playCeleVoice()
    {
        AudioSource audio = (AudioSource)GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[2];
        if (musicOther())
        {
            audio.Play();
        }
    }

    private void playMergeVoice()
    {
        if (vibrate())
        {
            Handheld.Vibrate();
        }
        AudioSource audio = (AudioSource)GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[0];
        if (musicOther())
        {
            audio.Play();
        }
        
    }
    /// <summary>
    /// Skips playback while the knock is still playing, so rapid contacts do not restart it.
    /// </summary>
    private void playKnockVoice()
    {
        print("knock");
        AudioSource audio = (AudioSource)GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[1];
        if (!audio.isPlaying && musicOther())
        {
            audio.Play();
        }
        
    }

    /// <summary>
    /// Loads "Prefabs/Cube_" plus the number, for example Cube_128, places it, launches it, and
    /// registers it in _cubesInBox so merges and blasts can find it. A missing prefab makes
    /// Instantiate throw, which the callers' try blocks catch.
    /// </summary>
    private void createNewCube(int newTagNum, Vector3 pos, float horizontalVelocity)
    {
        GameObject newcube = (GameObject)Instantiate(Resources.Load("Prefabs/Cube_" + newTagNum));
        newcube.transform.position = pos;
        newcube.GetComponent<Rigidbody>().velocity = new Vector3(0, 6.0f, horizontalVelocity);
        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>()._cubesInBox.Add(newcube);

        if (JavaAndUnity._instance.AorB){
            // In reward mode, the first time a listed value is created and its "FRIST_NUM_" key
            // reads "false", the key flips to "true" so the new-number reward is stored and posted
            // only once.
            List<int> firstNumberList = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().FirstNewNumberList;
            for (int i = 0; i < firstNumberList.Count; i++)
            {
                if (firstNumberList[i] == newTagNum)
                {
                    string key = "FRIST_NUM_" + firstNumberList[i];
                    if (PlayerPrefs.GetString(key) == "false")
                    {
                        PlayerPrefs.SetString(key, "true");
                        PlayerPrefs.SetInt("CANGET_NEWNUMBERREWARD", firstNumberList[i]);
                        RequestServer._instance.Post_RedEnvelopeNext(TouchUIType.NewNumberGet, MissionId.NEWNUMBER, -1, PlayerPrefs.GetInt("CANGET_NEWNUMBERREWARD"));
                    }
                }
            }
        }

    }

    /// <summary>
    /// Delegates to GM's vibration setting; the audio checks below do the same with GM's music
    /// settings.
    /// </summary>
    public bool vibrate() {
        return GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().vibrate();
    }
       
    public bool musicBg()
     {
        return GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().musicBg();
    }

    public bool musicOther()
    {
        return GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().musicOther();
    }
}
