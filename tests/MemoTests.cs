using System;
using Xunit;

public class MemoTests : AppTest
{
	[Fact]
	public void AMemoIsWrittenListedReadAndDeleted()
	{
		var memo = new MemoData { isEnableEndDate = true, endYear = 2026, endMonth = 12, endDay = 24, tabIndex = 2, memoText = "ケーキを買う\n二行目" };
		memo.SetID(Guid.NewGuid());
		MemoIOSystem io = Singleton<MemoIOSystem>.Instance;

		Assert.NotNull(io.SaveMemo(memo));
		string[] names = io.GetAllMemoFileName();
		Assert.Equal(new[] { memo.ID + ".memo" }, names);

		MemoData read = io.ReadMemo(names[0]);
		Assert.Equal(memo.ID, read.ID);
		Assert.Equal("ケーキを買う\n二行目", read.memoText);
		Assert.Equal(new[] { 2026, 12, 24, 2 }, new[] { read.endYear, read.endMonth, read.endDay, read.tabIndex });
		Assert.True(read.isEnableEndDate);
		Assert.False(read.isChecked);

		Assert.True(io.DeleteMemo(names[0]));
		Assert.Empty(io.GetAllMemoFileName());
	}
}
