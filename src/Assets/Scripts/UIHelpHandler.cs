/*
 * Turns the children of root into a horizontal swipe pager. Start lays the pages side by side,
 * cellSize.x apart, and drags move root sideways. Pointer x is scaled from screen pixels to the
 * reference width resolution_X. On release, a drag longer than 20% of resolution_X moves one page.
 * Update then eases root toward that page at smooting units per second. Paging past the last child
 * deactivates this object and blocks dragging until Rest is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIHelpHandler : MonoBehaviour,IDragHandler,IBeginDragHandler,IEndDragHandler {

    public RectTransform root;
    public Vector2 cellSize=new Vector2(1440,1920);
    public int resolution_X = 1080;
    public int resolution_Y = 1920; 
    private int childCount;
    private int currentPos;
    private int screen_X;
    private int screen_Y;
    public float smooting=5000;

    private float startPosX;//鼠标拖动时的起始点
    private Vector2 startPos =Vector2.zero;//起始点
    private Vector2 endPos=Vector2.zero;//结束点
    private Vector2 lastPos=Vector2.zero;//最终的点
    bool isDrag;//是否在拖拽中
    bool canDrag=true;

    void Start()
    {
        screen_X = Screen.width;
        screen_Y = Screen.height;
        childCount = root.transform.childCount;
        for (int i = 0; i < root.transform.childCount; i++)
        {
            RectTransform element = root.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
            element.anchoredPosition=new Vector2(i*cellSize.x,0);
        }
    }

    public void Rest()
    {
        currentPos = 0;
        lastPos=Vector2.zero;
        endPos=Vector2.zero;
        root.anchoredPosition=lastPos;
        canDrag = true;
        isDrag = false;
    }

    void Update()
    {
        if (!canDrag) return;
        if (!isDrag)//如果没有拖拽缓慢移动到目标位置
        {
            endPos = Vector2.MoveTowards(endPos,lastPos,smooting*Time.deltaTime);
            if (Vector2.Distance(endPos,lastPos)<=2)
            {
                endPos=lastPos;
                if (this.currentPos>= childCount)
                {
                    canDrag=false;
                    this.gameObject.SetActive(false);
                }
            }
            root.anchoredPosition = endPos;
        }
    }

	public void OnBeginDrag (PointerEventData eventData)
	{
        if (!canDrag) return;
        isDrag=true;
        startPosX = eventData.position.x/screen_X*resolution_X;
        startPos = this.root.anchoredPosition;
        endPos=startPos;
    }

    public void OnEndDrag (PointerEventData eventData)
    {
        if (!canDrag) return;
        float dragDistance = Vector2.Distance(startPos,endPos);
        // Example: with resolution_X 1080, a drag must cover more than 216 units. The distance is
        // measured in root's anchored position, not in pointer pixels.
        if (dragDistance>(resolution_X*0.2f))
        {
            if (endPos.x<startPos.x)
            {
                Debug.Log("向左滑动"+(currentPos+1));
                currentPos++;
                if (currentPos>= childCount)
                {
                   // currentPos can reach childCount, one past the last page. Update treats
                   // arriving there as the end of the help and deactivates the object.
                   currentPos = childCount;
                }
            }
            else
            {
                Debug.Log("向右滑动"+(currentPos-1));
                currentPos--;
                if (currentPos<0)
                {
                   currentPos = 0;
                }
            }
        }
        lastPos = new Vector2(currentPos * -cellSize.x, startPos.y);
        isDrag=false;
    }

	public void OnDrag (PointerEventData eventData)
	{
        if (!canDrag) return;
        float offsetX =eventData.position.x/screen_X*resolution_X-startPosX;
        // Rightward drags are ignored on the first page, so root is not pulled right past its
        // starting position.
        if (offsetX>0&&currentPos<=0)
        {
            return;
        }
        this.endPos = new Vector2(startPos.x+offsetX,startPos.y);
        this.root.anchoredPosition = endPos;
    }
}
